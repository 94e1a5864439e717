// Stand-in for Unity's UnityEngine.Debug: prints to the console (engine not available here).
using System;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Fixed at true here, whereas Unity returns true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        private static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Engine.Print("[log] " + Str(message)); }
        /// <summary>
        /// The context object is dropped, whereas Unity uses it to highlight that object in the
        /// editor console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.Print("[warning] " + Str(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Print("[error] " + Str(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        /// <summary>As Unity logs it: "Type: message" and the game's stack frames below.</summary>
        public static void LogException(Exception exception)
        {
            var sb = new StringBuilder("[exception] ");
            sb.Append(exception.GetType().Name).Append(": ").Append(exception.Message);
            if (exception.StackTrace != null)
                foreach (var line in exception.StackTrace.Split('\n'))
                {
                    var l = line.TrimEnd();
                    if (l.Length == 0 || l.Contains("System.Reflection") || l.Contains("System.RuntimeMethodHandle")) continue;
                    int at = l.IndexOf(" in ", StringComparison.Ordinal), slash = l.LastIndexOfAny(new[] { '/', '\\' });
                    if (at > 0 && slash > at) l = l.Substring(0, at + 4) + l.Substring(slash + 1);
                    sb.Append('\n').Append("    ").Append(l.Trim());
                }
            Engine.Print(sb.ToString());
        }

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }

        /// <summary>
        /// The DrawLine and DrawRay overloads do nothing here, while Unity draws these lines in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Empty here, whereas Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}
