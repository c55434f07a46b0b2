// Stand-in for Unity's UnityEngine.Time: each frame lasts 1/30 s; scaled time follows timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 30f;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameLength;
            deltaTime = FrameLength * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += FrameLength;
            // This advances by one fixed frame length rather than by wall-clock time as in Unity,
            // so it holds still within a frame.
            realtimeSinceStartup += FrameLength;
        }

        internal static void SceneLoaded()
        {
            timeSinceLevelLoad = 0f;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
        }
    }
}
