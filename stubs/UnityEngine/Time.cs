// Stands in for UnityEngine.Time: game time advanced by EngineLoop.Step, not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime, s_SmoothDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;
        static float s_FixedDeltaTime = 0.02f;

        public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Tracks unscaledTime exactly and advances only in BeginFrame; Unity's value is the real
        /// clock since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value; }
        }

        internal static void BeginFrame(float pUnscaledDelta)
        {
            s_UnscaledDeltaTime = pUnscaledDelta;
            // No cap is applied, so a long step passes whole into deltaTime and time; Unity caps
            // deltaTime at Time.maximumDeltaTime.
            s_DeltaTime = pUnscaledDelta * s_TimeScale;
            s_SmoothDeltaTime = s_FrameCount == 0 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
            s_Time += s_DeltaTime;
            s_UnscaledTime += pUnscaledDelta;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = s_SmoothDeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
