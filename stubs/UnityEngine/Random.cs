// Stand-in for Unity's UnityEngine.Random (engine not available here).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object Gate = new object();
        private static int _seed = Environment.TickCount;
        private static System.Random _random = new System.Random(_seed);

        public static void InitState(int seed)
        {
            lock (Gate) { _seed = seed; _random = new System.Random(seed); }
        }

        public static int seed { get { return _seed; } set { InitState(value); } }

        /// <summary>
        /// NextDouble always stays below 1, so neither value nor the float Range here ever returns
        /// exactly 1 or max. Unity can return both ends.
        /// </summary>
        private static double Next() { lock (Gate) { return _random.NextDouble(); } }

        /// <summary>A float in [0, 1].</summary>
        public static float value { get { return (float)Next(); } }

        /// <summary>A float in [min, max] (either order).</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)Next(); }

        /// <summary>An int in [min, max) as in Unity; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (Gate) { return _random.Next(min, max); }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = Next() * 2.0 * Math.PI, r = Math.Sqrt(Next());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = Next() * 2.0 - 1.0, angle = Next() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(Next(), 1.0 / 3.0); } }
    }
}
