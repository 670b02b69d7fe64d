// Stands in for the Unity engine's UnityEngine.Time. Time moves by a fixed step per frame (Host.FrameTime)
// times timeScale; nothing here reads the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float smoothDeltaTime
        {
            // Unlike Unity, which smooths deltaTime over recent frames, this stub returns the
            // current frame's deltaTime unchanged.
            get { return deltaTime; }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * s_timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            time = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
