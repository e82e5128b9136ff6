// Stand-in for the game engine's (UnityEngine) Input, Touch, TouchPhase and KeyCode: the host feeds the state (Engine.SetTouches/SetMouse/SetKey); edges come from the change between frames.
namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308
    }

    public static class Input
    {
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool GetKey(KeyCode key) { return Engine.keysNow.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Engine.keysNow.Contains(key) && !Engine.keysPrev.Contains(key); }
        /// <summary>
        /// Only button 0 is fed by the host, so buttons 1 and 2 always read false here, unlike
        /// Unity, which reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && Engine.mouseNow; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseNow && !Engine.mousePrev; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !Engine.mouseNow && Engine.mousePrev; }
        public static Vector3 mousePosition { get { return Engine.mousePos; } }
        public static int touchCount { get { return Engine.touchesNow.Length; } }
        public static Touch[] touches { get { return (Touch[])Engine.touchesNow.Clone(); } }
    }
}
