// Stand-in for the game engine's (UnityEngine) Application, Handheld and Debug: play state, quit, movies (none shown), language/reachability (set by the host), logging to standard output.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return Engine.SystemLanguage; } }
        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }
        // The quit happens at the end of the frame (OnApplicationQuit, PlayerPrefs saved); the host then sees Engine.HasQuit.
        public static void Quit() { Engine.quitRequested = true; }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return true; }
    }

    public static class Debug
    {
        static void Write(string tag, object message)
        {
            Console.WriteLine("[t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + tag + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("WARNING: ", message); }
        public static void LogError(object message) { Write("ERROR: ", message); }
        public static void LogError(object message, Object context) { Write("ERROR: ", message); }
        public static void LogException(Exception exception) { Write("ERROR: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
    }
}
