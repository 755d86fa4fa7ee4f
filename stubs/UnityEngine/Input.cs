// Stand-in for the Unity engine's Input (mouse, touches, keys, axes; set by the host frame by
// frame) and Screen, written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
            tapCount = 1;
        }

        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106,
        K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116,
        U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
        F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        // Host-set state, read into the frame by BeginFrame.
        static Vector3 s_MousePosition;
        static readonly bool[] s_Pressed = new bool[3];
        static Touch[] s_PendingTouches;
        static HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();

        // What the game reads this frame.
        static Vector3 s_LastMousePosition;
        static Vector3 s_MouseDelta;
        static readonly bool[] s_LastPressed = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static readonly bool[] s_Up = new bool[3];
        static Touch[] s_Touches = new Touch[0];
        static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();

        // Host side.

        public static void SetMouse(Vector3 position, bool pressed) { SetMouse(position, pressed, 0); }

        public static void SetMouse(Vector3 position, bool pressed, int button)
        {
            s_MousePosition = position;
            s_Pressed[button] = pressed;
        }

        public static void SetTouches(params Touch[] touches) { s_PendingTouches = touches ?? new Touch[0]; }

        public static void PressKey(KeyCode key) { s_PendingKeys.Add(key); }

        internal static void BeginFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                s_Down[b] = s_Pressed[b] && !s_LastPressed[b];
                s_Up[b] = !s_Pressed[b] && s_LastPressed[b];
            }
            s_MouseDelta = s_MousePosition - s_LastMousePosition;
            s_Touches = s_PendingTouches ?? new Touch[0];
            s_PendingTouches = null;
            s_KeysDown = s_PendingKeys;
            s_PendingKeys = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                s_LastPressed[b] = s_Pressed[b];
                s_Down[b] = false;
                s_Up[b] = false;
            }
            s_LastMousePosition = s_MousePosition;
            s_MouseDelta = Vector3.zero;
            s_Touches = new Touch[0];
            s_KeysUp = s_KeysDown;
            s_KeysDown = new HashSet<KeyCode>();
        }

        internal static void ResetState()
        {
            s_MousePosition = Vector3.zero;
            s_LastMousePosition = Vector3.zero;
            s_MouseDelta = Vector3.zero;
            for (int b = 0; b < 3; b++) s_Pressed[b] = s_LastPressed[b] = s_Down[b] = s_Up[b] = false;
            s_PendingTouches = null;
            s_Touches = new Touch[0];
            s_PendingKeys = new HashSet<KeyCode>();
            s_KeysDown = new HashSet<KeyCode>();
            s_KeysUp = new HashSet<KeyCode>();
        }

        // Game side.

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Pressed[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_Up[button]; }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

        // "Mouse X"/"Mouse Y": the mouse movement of this frame in pixels times 0.1 (Unity's default
        // sensitivity).
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return s_MouseDelta.x * 0.1f;
            if (axisName == "Mouse Y") return s_MouseDelta.y * 0.1f;
            return 0f;
        }

        public static bool GetKeyDown(KeyCode key) { return KeyDown(key); }

        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key) || (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 && s_Up[key - KeyCode.Mouse0]); }

        static bool KeyDown(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2) return s_Down[key - KeyCode.Mouse0];
            return s_KeysDown.Contains(key);
        }
    }

    public sealed class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static int sleepTimeout { get; set; }

        static Screen() { ResetState(); }

        internal static void ResetState()
        {
            width = 1280;
            height = 720;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
