// Part of the stand-in for the Unity engine: touch and keys. Nothing is touched; the player's
// clicks reach NGUI directly, and a key can be pressed for one frame through StandIn.PressKey.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6, Menu = 319
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static int pressedFrame = -1;

        public static Vector3 mousePosition { get; internal set; }
        // The finger as a touch too: down, then moved or still, and ended in the frame it is lifted.
        public static Touch[] touches
        {
            get
            {
                if (touchCount == 0) return new Touch[0];
                var phase = mouseUpFrame == Time.frameCount ? TouchPhase.Ended : mouseDownFrame == Time.frameCount ? TouchPhase.Began : mouseMovedFrame == Time.frameCount ? TouchPhase.Moved : TouchPhase.Stationary;
                return new[] { new Touch { position = mousePosition, phase = phase } };
            }
        }
        public static int touchCount { get { return mouseHeld || mouseUpFrame == Time.frameCount ? 1 : 0; } }

        public static bool GetKey(KeyCode key) { return pressedFrame == Time.frameCount && pressed.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return GetKey(key); }
        // The one finger (mouse button 0), moved and lifted through StandIn.Touch.
        internal static bool mouseHeld;
        internal static int mouseDownFrame = -1, mouseUpFrame = -1, mouseMovedFrame = -1;
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDownFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUpFrame == Time.frameCount; }
    }
}
