// Stand-in for Unity's UnityEngine.Time: a fixed 1/60 s step per frame, advanced by Engine.RunFrame.
namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 60f;
        internal static double timeD, unscaledTimeD;
        private static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        /// <summary>
        /// This counts simulated steps and not wall-clock time, unlike Unity's
        /// realtimeSinceStartup.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        /// <summary>
        /// This always equals time here; Unity restarts it when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => (float)timeD;
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Step;
            deltaTime = Step * scale;
            unscaledTimeD += Step;
            timeD += (double)Step * scale;
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = 0;
            scale = 1f;
            deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
        }
    }
}
