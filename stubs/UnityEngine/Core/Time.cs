// Stands in for Unity's UnityEngine.Time: advanced by real elapsed time at the start of each frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Unity's cap on one frame's delta, so a long pause does not jump timers.</summary>
        const float maximumDeltaTime = 1f / 3f;

        static Stopwatch sClock = Stopwatch.StartNew();
        static float sLastFrameRealtime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }

        internal static void BeginFrame()
        {
            float now = realtimeSinceStartup;
            float elapsed = now - sLastFrameRealtime;
            sLastFrameRealtime = now;
            unscaledDeltaTime = elapsed < maximumDeltaTime ? elapsed : maximumDeltaTime;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            sClock = Stopwatch.StartNew();
            sLastFrameRealtime = 0f;
            time = deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
