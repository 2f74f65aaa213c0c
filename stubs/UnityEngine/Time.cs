// Part of the stand-in for the Unity engine: the clock, which follows real time.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float lastFrameAt;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        /// <summary>
        /// This stub returns the time since the clock started, unlike Unity, which restarts this
        /// count when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }

        internal static void BeginFrame()
        {
            var now = realtimeSinceStartup;
            unscaledDeltaTime = now - lastFrameAt;
            lastFrameAt = now;
            deltaTime = System.Math.Min(unscaledDeltaTime, maximumDeltaTime) * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
            frameCount++;
        }
    }
}
