// Stand-in for UnityEngine.Time: clocks that follow the engine's frame loop, so runs are fast and repeatable.
namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledDelta;

        internal static bool inFixedStep;

        /// <summary>
        /// Unity lets any script set this; here it is internal.
        /// </summary>
        internal static float fixedDeltaTime = 0.02f;

        public static float timeScale = 1f;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : scaledDelta; }
        }

        public static float unscaledDeltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
