// Stand-in for Unity's Input (keys, mouse, buttons; no touches, gyro off), fed by the host through UnityEngine.Host.InputState.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get { return Quaternion.identity; } }
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 gravity { get { return new Vector3(0f, -1f, 0f); } }
    }

    public static class Input
    {
        private static readonly Touch[] noTouches = new Touch[0];
        private static readonly Gyroscope gyroscope = new Gyroscope();

        public static bool simulateMouseWithTouches { get; set; }
        public static bool anyKey { get { return InputState.held.Count > 0; } }
        public static bool anyKeyDown { get { return InputState.down.Count > 0; } }
        public static Vector3 mousePosition { get { return InputState.MousePosition; } }
        public static Vector2 mouseScrollDelta { get { return InputState.ScrollDelta; } }
        public static bool mousePresent { get { return true; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return noTouches; } }
        public static bool touchSupported { get { return false; } }
        public static Gyroscope gyro { get { return gyroscope; } }

        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        public static bool GetKey(KeyCode key) { return InputState.held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return InputState.down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return InputState.up.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static bool GetButton(string buttonName) { return GetKey(InputState.Button(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return GetKeyDown(InputState.Button(buttonName)); }
        public static bool GetButtonUp(string buttonName) { return GetKeyUp(InputState.Button(buttonName)); }

        /// <summary>
        /// This always gives 0 for any name here. Unity reads the configured axis, such as keys or
        /// mouse movement, and throws ArgumentException for an axis name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }

        /// <summary>
        /// This clears held keys and the pointer position until the host reports them again.
        /// Unity's ResetInputAxes zeroes axes and buttons for one frame only, and keys still held
        /// count again afterwards.
        /// </summary>
        public static void ResetInputAxes() { InputState.Reset(); }
    }
}

namespace UnityEngine.Host
{
    // What the host feeds Input: keys and mouse buttons held, pressed or released this frame, the pointer and the wheel.
    public static class InputState
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, KeyCode> buttons = new Dictionary<string, KeyCode>();

        public static Vector3 MousePosition { get; set; }
        public static Vector2 ScrollDelta { get; set; }

        // Project settings: the input button name and the key that drives it.
        public static void MapButton(string name, KeyCode key) { buttons[name] = key; }

        internal static KeyCode Button(string name)
        {
            KeyCode key;
            if (!buttons.TryGetValue(name, out key))
                throw new System.ArgumentException("Input Button " + name + " is not setup.");
            return key;
        }

        // Press: held from now, "down" for the next frame. Release: "up" for the next frame. Mouse buttons are Mouse0..Mouse6.
        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void PressMouse(int button) { Press(KeyCode.Mouse0 + button); }
        public static void ReleaseMouse(int button) { Release(KeyCode.Mouse0 + button); }

        // Called after each frame: down/up states and the wheel last exactly one frame.
        public static void EndFrame()
        {
            down.Clear();
            up.Clear();
            ScrollDelta = Vector2.zero;
        }

        public static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            ScrollDelta = Vector2.zero;
            MousePosition = Vector3.zero;
        }
    }
}
