// Stand-in for Unity's UnityEngine.Time: one frame is 1/30 s of game time (engine not available here).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 30f;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Counts frames at 1/30 s instead of reading a clock, unlike Unity, where
        /// realtimeSinceStartup follows wall time.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = FrameSeconds;
        public static float fixedTime { get { return time; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            unscaledTime += FrameSeconds;
            deltaTime = FrameSeconds * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }
    }
}
