// Stand-in for UnityEngine.Time (Unity 4 API), part of the engine stand-in in stubs/UnityEngine:
// frames of a fixed simulated length, scaled by timeScale; nothing sleeps.
namespace UnityEngine {
    public static class Time {
        static float s_time;
        static float s_deltaTime;
        static float s_realtime;
        static float s_timeScale = 1f;
        static int s_frameCount;

        public static float time { get { return s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static float realtimeSinceStartup { get { return s_realtime; } }
        public static int frameCount { get { return s_frameCount; } }

        public static float timeScale {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void NextFrame(float frameLength) {
            s_frameCount++;
            s_realtime += frameLength;
            s_deltaTime = frameLength * s_timeScale;
            s_time += s_deltaTime;
        }

        internal static void Reset() {
            s_time = 0f;
            s_deltaTime = 0f;
            s_realtime = 0f;
            s_timeScale = 1f;
            s_frameCount = 0;
        }
    }
}
