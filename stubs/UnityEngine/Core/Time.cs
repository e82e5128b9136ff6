// Stand-in for the game engine's (UnityEngine) Time: clocks advanced by Engine.Step (scaled, unscaled and real time).
namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;
        public static float time { get { return (float)Engine.time; } }
        public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
        public static float realtimeSinceStartup { get { return (float)Engine.realtime; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale
        {
            get { return _timeScale; }
            // Any value from zero up is kept here; Unity rejects values above 100.
            set { if (value < 0f) Debug.LogError("Time.timeScale can't be negative"); else _timeScale = value; }
        }
    }
}
