// Stand-in for the Unity engine (UnityEngine): Input, a device whose state the start program or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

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

        /// <summary>The mouse in screen pixels, from the bottom left; it stays until set again.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Sets a named axis; GetAxis reads it until it is set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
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
            axes.Clear();
            mousePosition = Vector3.zero;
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

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool anyKeyDown
        {
            get { return keysDown.Count > 0; }
        }
    }
}
