// The host's command interpreter (see DESIGN.md, "The start"): ls, click, press, flick, pinch, drag, type, tap, hold, swipe, key, wait, network, pause, resume, quit, export, pos (an object's world x y).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// Each Execute call parses and runs one line on its own, keeping no state between calls; the game
/// lives behind Engine and HostInput, and every echo, listing or error goes to standard output
/// through Print in the order produced.
/// </summary>
public static class HostConsole
{
    private static void Print(string line) { Console.Out.WriteLine(line); }

    /// <summary>Runs one command line: echoes it as "> line", runs it, then lets the game settle.</summary>
    public static void Execute(string line)
    {
        // Blank lines and lines starting with '#' return before the echo, so a script can hold
        // comments without adding output.
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        Print("> " + line);
        // The first space splits the command word from the rest, e.g. "press Menu/Play 0.5" gives
        // cmd "press", rest "Menu/Play 0.5" and a = ["Menu/Play", "0.5"]; since object commands
        // take a[0] as the path, such paths cannot contain spaces.
        int sp = line.IndexOf(' ');
        string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        string[] a = rest.Length == 0 ? new string[0] : rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // settle is turned off for commands that only read state or advance time themselves; quiet
        // goes to Engine.Settle, 1 by default and 0 for screen touches.
        bool settle = true;
        float quiet = 1f;
        try
        {
            switch (cmd)
            {
                case "ls": Ls(rest); settle = false; break;
                // The count given to WithObject includes the path, so "press" needs a path and a
                // number of seconds.
                case "click": WithObject(a, 1, go => Click(go)); break;
                case "press": WithObject(a, 2, go => Press(go, F(a[1]))); break;
                // flick and pinch reach only components implementing IHostGesture, not the UI
                // event handlers that click and drag use.
                case "flick": WithObject(a, 3, go => Gestures(go, g => g.HostFlick(new Vector2(F(a[1]), F(a[2]))))); break;
                case "pinch": WithObject(a, 2, go => Gestures(go, g => { g.HostTransform(F(a[1])); g.HostTransformEnd(); })); break;
                case "drag": WithObject(a, 3, go => Drag(go, new Vector2(F(a[1]), F(a[2])))); break;
                case "type": Type(rest); break;
                // Touches settle only pending requests and scene loads, so a game can take several a second.
                case "tap": Need(a, 2); Touch(F(a[0]), F(a[1]), F(a[0]), F(a[1]), 0f, 1); quiet = 0f; break;
                case "hold": Need(a, 3); Touch(F(a[0]), F(a[1]), F(a[0]), F(a[1]), F(a[2]), 1); quiet = 0f; break;
                case "swipe": Need(a, 4); Touch(F(a[0]), F(a[1]), F(a[2]), F(a[3]), 0f, 6); quiet = 0f; break;
                case "key": Need(a, 1); Key(a[0]); break;
                // wait runs the game for the given seconds itself, so no settle follows it.
                case "wait": Need(a, 1); Engine.RunFor(F(a[0])); settle = false; break;
                case "network":
                    Need(a, 1);
                    if (a[0] == "off") Engine.NetworkOn = false;
                    else if (a[0] == "on") Engine.NetworkOn = true;
                    else throw new FormatException("usage: network off|on");
                    break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                case "quit": Engine.ApplicationQuit(); settle = false; break;
                case "export": Need(a, 1); Export(a[0]); settle = false; break;
                // The world position is printed with two decimals and a dot separator whatever the
                // machine's culture.
                case "pos": WithObject(a, 1, go => Print("pos " + go.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + " " + go.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture))); settle = false; break;
                default: Print("unknown command: " + cmd); settle = false; break;
            }
        }
        catch (FormatException e) { Print(e.Message); settle = false; }
        catch (Exception e) { UnityEngine.Debug.LogException(e); }
        // A FormatException (bad number, missing arguments, bad network word) only prints its
        // message and skips settling; any other exception is logged and the game still settles;
        // after quit nothing settles.
        if (settle && !Engine.Quit) Engine.Settle(quiet);
    }

    private static float F(string s)
    {
        // Parsing uses the invariant culture, so "0.5" reads the same on every machine; anything
        // else throws a FormatException that Execute turns into a printed line.
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) throw new FormatException("not a number: " + s);
        return f;
    }

    private static void Need(string[] a, int n) { if (a.Length < n) throw new FormatException("missing arguments"); }

    private static void WithObject(string[] a, int n, Action<GameObject> action)
    {
        Need(a, n);
        var go = Engine.FindPath(a[0]);
        // An unknown path prints a line instead of throwing, so the command still counts as run
        // and the game settles afterwards.
        if (go == null) { Print("no object " + a[0]); return; }
        action(go);
    }

    // ---- ls ----

    private static void Ls(string path)
    {
        Print("scene: " + Engine.SceneName);
        // With a path only that object's subtree is listed; without one, every active root.
        if (path.Length > 0)
        {
            var go = Engine.FindPath(path);
            if (go == null) Print("no object " + path);
            else Tree(go, 0);
            return;
        }
        foreach (var root in Engine.Roots) if (root.activeSelf) Tree(root, 0);
    }

    private static void Tree(GameObject go, int depth)
    {
        // A hidden object is skipped together with its whole subtree, as are inactive children
        // below.
        if ((go.hideFlags & HideFlags.HideInHierarchy) != 0) return;
        var sb = new StringBuilder();
        // One line per object, indented two spaces per level, then its text, sprite name, input
        // text, slider value to three decimals, button state and "faded" when the image alpha is
        // below 1.
        sb.Append(' ', depth * 2).Append(go.name);
        var text = First<Text>(go);
        if (text != null) sb.Append(" \"").Append(Escape(text.text)).Append('"');
        var image = First<Image>(go);
        if (image != null && image.sprite != null) sb.Append(" image \"").Append(Escape(image.sprite.name)).Append('"');
        var input = First<InputField>(go);
        if (input != null) sb.Append(" input \"").Append(Escape(input.text)).Append('"');
        var slider = First<Slider>(go);
        if (slider != null) sb.Append(" slider ").Append(slider.value.ToString("0.000", CultureInfo.InvariantCulture));
        var button = First<Button>(go);
        if (button != null) sb.Append(Interactable(button) ? " [button]" : " [button, not interactable]");
        if (image != null && image.color.a < 1f) sb.Append(" faded");
        Print(sb.ToString());
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Tree(child.gameObject, depth + 1);
    }

    /// <summary>The first component of that type (GetComponent would add one on a prefab copy).</summary>
    private static T First<T>(GameObject go) where T : class
    {
        var all = go.GetComponents<T>();
        return all.Length > 0 ? all[0] : null;
    }

    /// <summary>
    /// Carriage returns are dropped and newlines written as a literal \n so every object stays on
    /// one output line; null prints as empty.
    /// </summary>
    private static string Escape(string s) { return (s ?? "").Replace("\r", "").Replace("\n", "\\n"); }

    /// <summary>
    /// A selectable counts as interactable only if it and every CanvasGroup on the way up allow it;
    /// the walk stops at a group with ignoreParentGroups, since groups above it no longer apply.
    /// </summary>
    private static bool Interactable(Selectable s)
    {
        if (!s.interactable) return false;
        for (var t = s.transform; t != null; t = t.parent)
        {
            var g = First<CanvasGroup>(t.gameObject);
            if (g != null && !g.interactable) return false;
            if (g != null && g.ignoreParentGroups) break;
        }
        return true;
    }

    // ---- pointer events on objects ----

    private static PointerEventData Pointer(GameObject go)
    {
        // The pointer is placed at the object's world x and y, not at a screen point, and is
        // already bound to the object as a left-button single click.
        Vector3 p = go.transform.position;
        return new PointerEventData(EventSystem.current)
        {
            position = new Vector2(p.x, p.y), pressPosition = new Vector2(p.x, p.y),
            button = PointerEventData.InputButton.Left, pointerPress = go, rawPointerPress = go, clickCount = 1,
        };
    }

    private static void Gestures(GameObject go, Action<IHostGesture> action)
    {
        // Each gesture handler runs in its own try, so one that throws is logged and the others
        // still get the call.
        foreach (var g in go.GetComponents<IHostGesture>())
        {
            try { action(g); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    private static void Click(GameObject go)
    {
        // Down, up and click go up the hierarchy with one event object, then every gesture handler
        // gets a tap.
        var e = Pointer(go);
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerClickHandler);
        Gestures(go, g => g.HostTap());
    }

    private static void Press(GameObject go, float seconds)
    {
        var e = Pointer(go);
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
        Gestures(go, g => g.HostPress(seconds));
        // Roots are recorded before the hold so that any new active root at its end can be listed.
        var before = new HashSet<GameObject>(Engine.Roots);
        Engine.RunFor(seconds);
        // What appeared while held (a tooltip) is gone after the release: list it now.
        foreach (var root in Engine.Roots)
            if (root.activeSelf && !before.Contains(root)) { Print("held:"); Tree(root, 1); }
        Gestures(go, g => g.HostRelease());
        // The held object may be destroyed while time runs; then no up or click is sent.
        if (!go) return;
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerClickHandler);
    }

    private static void Drag(GameObject go, Vector2 to)
    {
        var e = Pointer(go);
        // The drag sends down, one frame, initialize and begin drag, six moves each followed by a
        // frame, then end drag and up; e.g. from (0,0) to (6,3) each move adds a delta of (1,0.5)
        // until it reaches (6,3).
        Vector2 from = e.position;
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
        Engine.Frame();
        e.dragging = true;
        e.pointerDrag = go;
        ExecuteEvents.ExecuteHierarchy<IInitializePotentialDragHandler>(go, e, (h, d) => h.OnInitializePotentialDrag((PointerEventData)d));
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.beginDragHandler);
        const int steps = 6;
        // The moves stop early if the object is destroyed mid-drag, and then no end or up is sent.
        for (int i = 1; i <= steps && go; i++)
        {
            Vector2 p = Vector2.Lerp(from, to, i / (float)steps);
            e.delta = p - e.position;
            e.position = p;
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.dragHandler);
            Engine.Frame();
        }
        if (!go) return;
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.endDragHandler);
        e.dragging = false;
        ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
    }

    private static void Type(string rest)
    {
        // Unlike the other commands, the text is everything after the first space, so it may
        // contain spaces; with no text the field is set empty.
        int sp = rest.IndexOf(' ');
        string path = sp < 0 ? rest : rest.Substring(0, sp);
        string text = sp < 0 ? "" : rest.Substring(sp + 1);
        if (path.Length == 0) throw new FormatException("missing arguments");
        var go = Engine.FindPath(path);
        if (go == null) { Print("no object " + path); return; }
        // The first InputField on the object or its children gets the text, then onEndEdit fires
        // with it as if editing had just finished.
        var all = go.GetComponentsInChildren<InputField>();
        var input = all.Length > 0 ? all[0] : null;
        if (input == null) { Print("no input field " + path); return; }
        input.text = text;
        input.onEndEdit.Invoke(input.text);
    }

    // ---- screen touches ----

    /// <summary>Press at (x1,y1), move to (x2,y2) over some frames, hold, release.</summary>
    private static void Touch(float x1, float y1, float x2, float y2, float hold, int steps)
    {
        // steps counts the press itself: tap and hold (1) send only the press frame, while swipe
        // (6) sends the press and five moves at 1/5 to 5/5 of the way, ending on (x2,y2); the
        // release gets no frame of its own.
        HostInput.Pointer(true, x1, y1);
        Engine.Frame();
        for (int i = 1; i < steps; i++)
        {
            HostInput.Pointer(true, x1 + (x2 - x1) * i / (steps - 1), y1 + (y2 - y1) * i / (steps - 1));
            Engine.Frame();
        }
        if (hold > 0f) Engine.RunFor(hold);
        HostInput.Pointer(false, x2, y2);
    }

    /// <summary>
    /// What the engine's editor did: DataSaver writes a catalogue asset (a ScriptableObject from Resources, of the
    /// type named like its file) and the enum bindings to Data/.
    /// </summary>
    private static void Export(string path)
    {
        // The asset's class is found by matching the last part of the path to a ScriptableObject
        // type in DataSaver's assembly, e.g. "Catalogs/Foo" looks for a class Foo; when several
        // match, the last one found is used.
        string name = System.IO.Path.GetFileName(path);
        Type type = null;
        foreach (var t in typeof(DataSaver).Assembly.GetTypes())
            if (t.Name == name && typeof(ScriptableObject).IsAssignableFrom(t)) type = t;
        var asset = type == null ? null : Resources.Load(path, type) as ScriptableObject;
        if (asset == null) { Print("no asset " + path); return; }
        DataSaver.ExportAssetsToJsonFile(asset);
        Print("exported " + path);
    }

    private static void Key(string name)
    {
        // The name is matched to KeyCode ignoring case, e.g. "space" gives KeyCode.Space; the key
        // stays down for exactly one frame.
        if (!Enum.TryParse(name, true, out KeyCode key)) { Print("no key " + name); return; }
        HostInput.Key(key, true);
        Engine.Frame();
        HostInput.Key(key, false);
    }
}
