// Stand-in for UnityEngine.Time: simulated time that advances one fixed step (1/60 s) per frame; deltaTime is the
// step scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        internal static double preciseTime;
        private static double preciseUnscaledTime;

        public static float time => (float)preciseTime;

        public static float deltaTime { get; private set; } = FrameStep;

        public static float unscaledTime => (float)preciseUnscaledTime;

        public static float unscaledDeltaTime { get; private set; } = FrameStep;

        /// <summary>
        /// Unity reports wall-clock seconds since startup here; this stub gives the simulated
        /// unscaled time, which moves 1/60 s per BeginFrame.
        /// </summary>
        public static float realtimeSinceStartup => (float)preciseUnscaledTime;

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = FrameStep;

        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            deltaTime = FrameStep * timeScale;
            preciseUnscaledTime += FrameStep;
            preciseTime += deltaTime;
        }

        internal static void Reset()
        {
            preciseTime = 0;
            preciseUnscaledTime = 0;
            deltaTime = FrameStep;
            unscaledDeltaTime = FrameStep;
            timeScale = 1f;
            fixedDeltaTime = FrameStep;
            frameCount = 0;
        }
    }
}
