// Stand-in for the InControl input add-on: one control of a pad (a button, a stick direction, a trigger).
using UnityEngine;

namespace InControl
{
    public class InputControl
    {
        private readonly InputDevice device;
        private float pending;
        private float value;
        private float lastValue;
        private int frame = -1;

        public InputControl(InputDevice device, InputControlType target, string handle)
        {
            this.device = device;
            Target = target;
            Handle = handle;
        }

        public InputControlType Target { get; private set; }

        /// <summary>
        /// The name shown to the player, e.g. "Left Stick Up".
        /// </summary>
        public string Handle { get; private set; }

        /// <summary>
        /// Sets the control as the pad would: 0 released, up to 1 fully pressed or deflected. The
        /// game sees it from its next read in a later frame (at once if not read yet this frame);
        /// a non-zero value makes the pad the active device.
        /// </summary>
        public void SetValue(float newValue)
        {
            pending = newValue;
            if (newValue != 0f)
            {
                InputManager.MakeActive(device);
            }
        }

        public float Value
        {
            get { Refresh(); return value; }
        }

        public bool WasPressed
        {
            get { Refresh(); return value != 0f && lastValue == 0f; }
        }

        public bool WasReleased
        {
            get { Refresh(); return value == 0f && lastValue != 0f; }
        }

        /// <summary>
        /// The first read in a frame takes the value set since, and keeps the one before to tell
        /// presses and releases.
        /// </summary>
        private void Refresh()
        {
            if (frame != Time.frameCount)
            {
                frame = Time.frameCount;
                lastValue = value;
                value = pending;
            }
        }
    }
}
