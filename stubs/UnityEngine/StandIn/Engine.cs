// Stand-in for Unity's player loop: scenes, life cycle, frames (engine not available here).
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>The TouchScript gestures implement this; the host's click/press/flick/pinch call it.</summary>
    public interface IHostGesture
    {
        void HostTap();
        void HostPress(float seconds);
        void HostRelease();
        void HostFlick(Vector2 screenVector);
        void HostTransform(float scale);
        void HostTransformEnd();
    }

    public static class Engine
    {
        /// <summary>Requests in flight in the servers' stand-in (Interlocked).</summary>
        public static int PendingRequests;
        /// <summary>The phone's network (host: network off|on).</summary>
        public static bool NetworkOn = true;
        /// <summary>Set by Application.Quit or the host's quit; the host ends after the current command.</summary>
        public static bool Quit;
        /// <summary>Every printed line (Debug.Log, errors, exceptions), for tests.</summary>
        public static event Action<string> Logged;

        internal static GameObject constructingFor;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        private static int suspend;
        private static bool quitSent;

        // ---- output ----

        private static readonly object printGate = new object();

        internal static void Print(string line)
        {
            lock (printGate) Console.Out.WriteLine(line);
            var l = Logged;
            if (l != null) l(line);
        }

        // ---- scenes ----

        private class SceneDef { public string name; public Type[] roots; }
        private class SceneOp { public string name; public int index; public bool sync; public AsyncOperation op; }

        private static readonly List<SceneDef> scenes = new List<SceneDef>();
        private static readonly List<SceneOp> sceneOps = new List<SceneOp>();
        private static Scene active;

        internal static Scene ActiveScene { get { return active; } }
        internal static string ActiveSceneName { get { return active.fullName; } }
        internal static int SceneCount { get { return scenes.Count; } }

        /// <summary>A scene: one root object per component type, named after the type.</summary>
        public static void RegisterScene(string name, params Type[] rootComponents)
        {
            scenes.Add(new SceneDef { name = name, roots = rootComponents ?? Type.EmptyTypes });
        }

        /// <summary>Loads the first registered scene now.</summary>
        public static void Boot()
        {
            if (scenes.Count == 0) throw new InvalidOperationException("no scene registered");
            Activate(scenes[0].name, 0);
        }

        public static string SceneName { get { return active.fullName; } }
        public static bool SceneLoading { get { return sceneOps.Count > 0; } }

        internal static AsyncOperation QueueLoad(string name, int index, bool sync)
        {
            var op = new SceneOp { name = name, index = index, sync = sync, op = new AsyncOperation() };
            sceneOps.Add(op);
            return op.op;
        }

        /// <summary>One scene operation at a time, in order: progress 0.9 after a frame, then activation when allowed.</summary>
        private static void RunSceneOps()
        {
            if (sceneOps.Count == 0) return;
            var s = sceneOps[0];
            // An async load reports progress 0.9 after one frame and activates on a later pass
            // once allowSceneActivation is true. In Unity, progress rises step by step with the
            // real loading work.
            if (!s.sync && s.op.progress < 0.9f) { s.op.progress = 0.9f; return; }
            if (!s.sync && !s.op.allowSceneActivation) return;
            sceneOps.RemoveAt(0);
            Activate(s.name, s.index);
            s.op.Finish();
        }

        private static void Activate(string name, int index)
        {
            SceneDef def = null;
            if (name != null) { index = scenes.FindIndex(d => d.name == name); if (index >= 0) def = scenes[index]; }
            else if (index >= 0 && index < scenes.Count) { def = scenes[index]; name = def.name; }
            // A scene that is not registered still destroys every root that is not marked
            // DontDestroyOnLoad and activates an empty scene with build index -1 under the
            // requested name (or "Scene" plus the index). Unity instead logs this error and keeps
            // the current scene loaded.
            if (def == null)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                name = name ?? ("Scene" + index);
                index = -1;
            }

            foreach (var go in roots.ToArray()) if (!go.dontDestroy) DestroyNow(go);
            var old = active;
            active = new Scene(name, index);
            Time.timeSinceLevelLoad = 0f;

            var made = new List<Component>();
            suspend++;
            try
            {
                if (def != null)
                    foreach (var t in def.roots)
                    {
                        var c = AddComponent(new GameObject(t.Name), t, false, null);
                        if (c != null) made.Add(c);
                    }
                foreach (var c in made) Filler.Fill(c, null);
            }
            finally { suspend--; }
            foreach (var c in made) Refresh(c.gameObject);
            RunDeferred();
            SceneManager.RaiseLoaded(old, active);
        }

        // ---- objects ----

        private static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();

        internal static void Suspend(int delta) { suspend += delta; }

        /// <summary>Life cycle of what was added while suspended and is not under the refreshed roots.</summary>
        internal static void RunDeferred()
        {
            if (suspend > 0) return;
            var list = deferred.ToArray();
            deferred.Clear();
            foreach (var mb in list) RefreshBehaviour(mb);
        }

        internal static Component AddComponent(GameObject go, Type type, bool fill, Newtonsoft.Json.Linq.JObject data)
        {
            if (!Object.Alive(go)) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "' to '" + go.name + "'.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponents(req).Length == 0) AddComponent(go, req, true, null);

            Component c;
            var saved = constructingFor;
            constructingFor = go;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            finally { constructingFor = saved; }
            c.gameObject = go;
            go.components.Add(c);
            if (fill) Filler.Fill(c, data);
            if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            return c;
        }

        /// <summary>Brings the life cycle of an object and its children in line with their active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb.IsDead) return;
            bool act = mb.gameObject.activeInHierarchy;
            if (act && suspend > 0) { deferred.Add(mb); return; }
            if (act && !mb.awoken)
            {
                mb.awoken = true;
                LifeCycle.Call(mb, "Awake");
                if (mb.IsDead) return;
                act = mb.gameObject.activeInHierarchy;
            }
            bool want = act && mb.enabled;
            if (want == mb.isOn) return;
            mb.isOn = want;
            if (want) { live.Add(mb); LifeCycle.Call(mb, "OnEnable"); }
            else
            {
                live.Remove(mb);
                if (!act) Scheduler.StopAll(mb);
                LifeCycle.Call(mb, "OnDisable");
            }
        }

        private class Doomed { public Object obj; public float at; }
        private static readonly List<Doomed> doomed = new List<Doomed>();

        internal static void ScheduleDestroy(Object obj, float t) { doomed.Add(new Doomed { obj = obj, at = Time.time + t }); }

        private static void RunDestroys()
        {
            foreach (var d in doomed.ToArray())
                if (Time.time >= d.at - 1e-5f) { doomed.Remove(d); DestroyNow(d.obj); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.dying) return;
                go.dying = true;
                Disable(go);
                Kill(go);
                go.transform.Detach();
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (c.destroyed) return;
                    if (mb.isOn) { mb.isOn = false; live.Remove(mb); LifeCycle.Call(mb, "OnDisable"); }
                    if (mb.awoken) LifeCycle.Call(mb, "OnDestroy");
                    Scheduler.StopAll(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void Disable(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.isOn) { mb.isOn = false; live.Remove(mb); LifeCycle.Call(mb, "OnDisable"); }
            foreach (var child in go.transform.children.ToArray()) Disable(child.gameObject);
        }

        private static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { Scheduler.StopAll(mb); LifeCycle.Call(mb, "OnDestroy"); }
            foreach (var child in go.transform.children.ToArray()) { child.gameObject.dying = true; Kill(child.gameObject); }
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        /// <summary>Active objects depth-first, roots in order (DontDestroyOnLoad roots included).</summary>
        internal static IEnumerable<GameObject> AllActiveObjects()
        {
            foreach (var root in roots.ToArray())
                foreach (var go in Walk(root, false)) yield return go;
        }

        private static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (go.destroyed || (!includeInactive && !go.activeSelf)) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Walk(child.gameObject, includeInactive)) yield return g;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool firstOnly)
        {
            foreach (var go in AllActiveObjects())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>Roots in scene order (hidden helpers left out), for the host's ls.</summary>
        public static GameObject[] Roots
        {
            get { return roots.FindAll(g => !g.destroyed && (g.hideFlags & HideFlags.HideInHierarchy) == 0).ToArray(); }
        }

        /// <summary>
        /// PATH = names joined by '/' from a root; a single name: the first active object so named.
        /// A name may end in #N: the N-th (from 0) active object of that name there (rows of a list).
        /// </summary>
        public static GameObject FindPath(string path)
        {
            var parts = path.Trim('/').Split('/');
            var nth = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int hash = parts[i].LastIndexOf('#');
                if (hash > 0 && int.TryParse(parts[i].Substring(hash + 1), out nth[i])) parts[i] = parts[i].Substring(0, hash);
            }
            foreach (var start in parts.Length > 1 ? new[] { true, false } : new[] { false })
            {
                int seen = 0;
                foreach (var go in AllActiveObjects())
                {
                    if (go.name != parts[0] || (start && go.transform.parent != null) || seen++ < nth[0]) continue;
                    var t = go.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                    {
                        Transform next = null;
                        int skip = nth[i];
                        foreach (var c in t.children) if (!c.IsDead && c.gameObject.activeSelf && c.gameObject.name == parts[i] && skip-- == 0) { next = c; break; }
                        t = next;
                    }
                    if (t != null) return t.gameObject;
                }
            }
            return null;
        }

        // ---- frames ----

        private static GameObject mouseTarget;

        /// <summary>
        /// Only a 2D collider found through Camera.main can be hit here. Unity also sends the mouse
        /// messages to objects with 3D colliders.
        /// </summary>
        private static GameObject HitAt(Vector3 screen)
        {
            var cam = Camera.main;
            if (cam == null) return null;
            Vector3 w = cam.ScreenToWorldPoint(screen);
            var col = Physics2D.OverlapPoint(new Vector2(w.x, w.y));
            return col != null ? col.gameObject : null;
        }

        /// <summary>
        /// Only OnMouseDown, OnMouseDrag, OnMouseUp and OnMouseUpAsButton are sent here. Unity also
        /// sends OnMouseEnter, OnMouseOver and OnMouseExit.
        /// </summary>
        private static void MouseMessages()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseTarget = HitAt(Input.mousePosition);
                if (mouseTarget != null) Messages.Send(mouseTarget, "OnMouseDown", null);
            }
            else if (Input.GetMouseButton(0) && mouseTarget != null) Messages.Send(mouseTarget, "OnMouseDrag", null);
            if (Input.GetMouseButtonUp(0) && mouseTarget != null)
            {
                var target = mouseTarget;
                mouseTarget = null;
                Messages.Send(target, "OnMouseUp", null);
                if (HitAt(Input.mousePosition) == target) Messages.Send(target, "OnMouseUpAsButton", null);
            }
        }

        private static void CallAll(string message, bool started)
        {
            foreach (var mb in live.ToArray())
                if (mb.isOn && mb.started == started && !mb.IsDead)
                {
                    if (!started) mb.started = true;
                    LifeCycle.Call(mb, message);
                }
        }

        /// <summary>One frame of 1/30 s.</summary>
        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            // FixedUpdate and the physics step run exactly once per frame here, ahead of Start, so
            // a new behaviour gets its first FixedUpdate in the frame after its Start. Unity runs
            // its fixed step zero or more times per frame on its own timestep.
            CallAll("FixedUpdate", true);
            Scheduler.Step(Phase.Fixed);
            Physics2D.Step();
            MouseMessages();
            CallAll("Start", false);
            CallAll("Update", true);
            Scheduler.RunInvokes();
            Scheduler.Step(Phase.Normal);
            RunSceneOps();
            CallAll("LateUpdate", true);
            Scheduler.Step(Phase.EndOfFrame);
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Runs the frames of that much game time (unscaled).</summary>
        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 30f - 1e-3f);
            for (int i = 0; i < frames && !Quit; i++) Frame();
        }

        /// <summary>Pool threads held by the process around the game (a test runner playing the game in its own process).</summary>
        public static int ForeignPoolThreads;

        private static bool Busy
        {
            get
            {
                // A request is in flight from its queueing: queued, or running on a pool thread.
                ThreadPool.GetMaxThreads(out int max, out int _);
                ThreadPool.GetAvailableThreads(out int available, out int _);
                return sceneOps.Count > 0 || Volatile.Read(ref PendingRequests) > 0 || ThreadPool.PendingWorkItemCount > 0 || available + ForeignPoolThreads < max;
            }
        }

        /// <summary>Runs frames until nothing is pending for `quiet` seconds of game time in a row (at least one
        /// frame; at most 30 s of game time once nothing is pending, or 60 s of real time).</summary>
        public static void Settle(float quiet = 1f)
        {
            float idle = 0f;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < 900 && !Quit && clock.Elapsed.TotalSeconds < 60; i++)
            {
                Frame();
                if (Busy) { idle = 0f; i--; Thread.Sleep(PendingRequests > 0 ? 5 : 1); continue; }
                Thread.Sleep(2);
                idle += Time.FrameSeconds;
                if (idle >= quiet - 1e-4f) break;
            }
        }

        /// <summary>OnApplicationPause to every active MonoBehaviour (host: pause/resume).</summary>
        public static void Pause(bool paused)
        {
            Application.isFocused = !paused;
            foreach (var mb in live.ToArray()) if (mb.isOn && !mb.IsDead) LifeCycle.Call(mb, "OnApplicationPause", paused);
            foreach (var mb in live.ToArray()) if (mb.isOn && !mb.IsDead) LifeCycle.Call(mb, "OnApplicationFocus", !paused);
        }

        internal static void RequestQuit() { Quit = true; }

        /// <summary>OnApplicationQuit to every active MonoBehaviour (once), then the Quit flag.</summary>
        public static void ApplicationQuit()
        {
            Quit = true;
            if (quitSent) return;
            quitSent = true;
            foreach (var mb in live.ToArray()) if (mb.isOn && !mb.IsDead) LifeCycle.Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}
