// Stand-in for UnityEngine.Time: simulated time, advanced by a fixed step each frame (Engine.FrameTime) and, for realtimeSinceStartup alone, while the app is in the background (Engine.Background); timeScale scales time and deltaTime only.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaled;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)s_unscaled; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            s_time += deltaTime;
            s_unscaled += step;
        }

        // the app in the background: the real clock goes on, the game's time stands, no frame runs
        internal static void Pass(double seconds)
        {
            s_unscaled += seconds;
        }

        internal static void Reset()
        {
            s_time = s_unscaled = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
