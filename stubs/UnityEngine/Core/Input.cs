// Stand-in for the Unity engine (UnityEngine): Input, a device whose state the start program or a test sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 mouse;
        static string typed = "";

        // ---- Setters (for the start program and tests); "down" and "up" last one frame ----

        /// <summary>Presses or releases a key (mouse buttons are KeyCode.Mouse0..Mouse6).</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keys.Add(key))
            {
                keysDown.Add(key);
            }
            else if (!pressed && keys.Remove(key))
            {
                keysUp.Add(key);
            }
        }

        /// <summary>Presses or releases a named virtual button.</summary>
        public static void SetButton(string buttonName, bool pressed)
        {
            if (pressed && buttons.Add(buttonName))
            {
                buttonsDown.Add(buttonName);
            }
            else if (!pressed && buttons.Remove(buttonName))
            {
                buttonsUp.Add(buttonName);
            }
        }

        /// <summary>Sets a named axis; GetAxis and GetAxisRaw read it until it is set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void SetMousePosition(Vector3 position)
        {
            mouse = position;
        }

        /// <summary>The characters typed this frame.</summary>
        public static void SetInputString(string text)
        {
            typed = text ?? "";
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            typed = "";
        }

        internal static KeyCode[] KeysDown()
        {
            KeyCode[] down = new KeyCode[keysDown.Count];
            keysDown.CopyTo(down);
            return down;
        }

        internal static void Reset()
        {
            EndFrame();
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            mouse = default(Vector3);
        }

        // ---- Reading ----

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        public static bool GetButton(string buttonName)
        {
            return buttons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return buttonsUp.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool anyKey
        {
            get { return keys.Count > 0 || buttons.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return keysDown.Count > 0 || buttonsDown.Count > 0; }
        }

        public static string inputString
        {
            get { return typed; }
        }

        public static string[] GetJoystickNames()
        {
            return new string[0];
        }
    }
}
