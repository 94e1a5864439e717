// Stand-in for Unity's UnityEngine.Input (touches, mouse, keys, gyro), fed by the console host (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Reports at most one touch, finger 0 with a tap count of 1, built each frame from the single
    /// host pointer, which also stands for mouse button 0; Unity tracks several fingers and counts
    /// repeated taps. Down and Up edges compare against the state EndFrame saved, so they last one
    /// frame only when BeginFrame and EndFrame each run once per frame.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get { return position; } }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get { return TouchType.Direct; } }
        public float pressure { get { return 1f; } }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
        public Vector3 gravity { get; internal set; } = new Vector3(0f, -1f, 0f);
        public Vector3 rotationRate { get; internal set; } = Vector3.zero;
        public Vector3 rotationRateUnbiased { get { return rotationRate; } }
        public Vector3 userAcceleration { get; internal set; } = Vector3.zero;
        public float updateInterval { get; set; } = 1f / 30f;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        // Host state (what is held now) and the previous frame's, for the Down/Up edges.
        internal static bool pointerHeld, pointerHeldBefore;
        internal static Vector2 pointerPos;
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
        private static Vector2 framePosBefore;
        private static Touch[] frameTouches = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        /// <summary>
        /// Always true here; in Unity it depends on the device.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static Vector3 acceleration { get; internal set; } = new Vector3(0f, 0f, -1f);
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static bool compensateSensors { get; set; } = true;

        public static Vector3 mousePosition { get { return new Vector3(pointerPos.x, pointerPos.y, 0f); } }
        /// <summary>
        /// Only button 0 can ever read as pressed here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && pointerHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pointerHeld && !pointerHeldBefore; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !pointerHeld && pointerHeldBefore; }

        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }
        public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysHeld.Contains(key) && !keysBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keysHeld.Contains(key) && keysBefore.Contains(key); }
        public static bool anyKey { get { return keysHeld.Count > 0 || pointerHeld; } }
        public static bool anyKeyDown { get { foreach (var k in keysHeld) if (!keysBefore.Contains(k)) return true; return GetMouseButtonDown(0); } }

        /// <summary>Builds this frame's touch from the host's pointer state.</summary>
        internal static void BeginFrame()
        {
            if (pointerHeld || pointerHeldBefore)
            {
                TouchPhase phase = !pointerHeldBefore ? TouchPhase.Began
                    : !pointerHeld ? TouchPhase.Ended
                    : pointerPos != framePosBefore ? TouchPhase.Moved : TouchPhase.Stationary;
                Vector2 delta = phase == TouchPhase.Began ? Vector2.zero : pointerPos - framePosBefore;
                frameTouches = new[] { new Touch { fingerId = 0, position = pointerPos, deltaPosition = delta, deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase } };
            }
            else frameTouches = new Touch[0];
        }

        internal static void EndFrame()
        {
            pointerHeldBefore = pointerHeld;
            framePosBefore = pointerPos;
            keysBefore.Clear();
            keysBefore.UnionWith(keysHeld);
        }

        /// <summary>
        /// Does nothing here; in Unity, all buttons and axes read as released for one frame after
        /// this call.
        /// </summary>
        public static void ResetInputAxes() { }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What the host holds down: one pointer (touch and mouse button 0) and keys.</summary>
    public static class HostInput
    {
        public static void Pointer(bool held, float x, float y)
        {
            Input.pointerHeld = held;
            Input.pointerPos = new Vector2(x, y);
        }

        public static void Key(KeyCode key, bool held)
        {
            if (held) Input.keysHeld.Add(key); else Input.keysHeld.Remove(key);
        }

        public static void Acceleration(float x, float y, float z) { Input.acceleration = new Vector3(x, y, z); }
    }
}
