// Stand-in for the InControl input add-on: the list of attached pads and its events.
using System;
using System.Collections.Generic;

namespace InControl
{
    /// <summary>
    /// No pad is attached unless a test or the start program attaches one. Setup plays the part
    /// of the add-on's scene manager starting up.
    /// </summary>
    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();

        public static event Action OnSetup;
        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;

        public static IList<InputDevice> Devices
        {
            get { return devices.AsReadOnly(); }
        }

        /// <summary>
        /// The pad last given input (or the first attached); null when there is none.
        /// </summary>
        public static InputDevice ActiveDevice { get; private set; }

        public static void Setup()
        {
            if (OnSetup != null)
                OnSetup();
        }

        public static void AttachDevice(InputDevice device)
        {
            if (devices.Contains(device))
                return;
            devices.Add(device);
            if (OnDeviceAttached != null)
                OnDeviceAttached(device);
            if (ActiveDevice == null)
                MakeActive(device);
        }

        public static void DetachDevice(InputDevice device)
        {
            if (!devices.Remove(device))
                return;
            if (OnDeviceDetached != null)
                OnDeviceDetached(device);
            if (ActiveDevice == device)
                ChangeActive(null);
        }

        internal static void MakeActive(InputDevice device)
        {
            if (ActiveDevice != device && devices.Contains(device))
                ChangeActive(device);
        }

        private static void ChangeActive(InputDevice device)
        {
            ActiveDevice = device;
            if (OnActiveDeviceChanged != null)
                OnActiveDeviceChanged(device);
        }
    }
}
