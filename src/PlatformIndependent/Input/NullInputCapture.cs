/*
 * Answers every IInputCapture query as if no input were arriving: press and release checks return
 * false, and the movement and camera sticks return Vector2.zero. Controls come from a private hub
 * that hands out one shared NullInputGroupImpl for every button, so a caller reading a group's
 * Names or Value gets "-" or 0 rather than null. No member keeps state between frames, so Update
 * and the queries may be called in any order. The hub's binding and configuration methods drop
 * their arguments, and IsControlFree reports every control as free.
 */
using System;
using UnityEngine;
using SimpleRx.Disposables;

namespace PlatformIndependent.Input
{
    /// <summary>
    /// The capture GameInput answers with before input is set up and while it is overridden:
    /// nothing is ever pressed and every direction is centred. Its hub has no devices, binds
    /// nothing and gives texts back with their button placeholders unchanged.
    /// </summary>
    public class NullInputCapture : IInputCapture
    {
        /// <summary>
        /// Built with the capture, so Hub and GetControl answer at once, with no Initialize call
        /// needed first.
        /// </summary>
        private readonly NullHub hub = new NullHub();

        public InputHub Hub
        {
            get { return hub; }
        }

        public void Update()
        {
        }

        /// <summary>
        /// The button is ignored; every button, bound or not, maps to the same shared empty group.
        /// </summary>
        public InputGroup GetControl(InputButton button)
        {
            return hub.GetControl(button);
        }

        public bool AnyButtonPressed
        {
            get { return false; }
        }

        public bool AnyInputReceived
        {
            get { return false; }
        }

        public bool WasPressed(params InputButton[] controls)
        {
            return false;
        }

        public bool IsPressed(params InputButton[] controls)
        {
            return false;
        }

        public bool ArePressed(params InputButton[] controls)
        {
            return false;
        }

        public bool WerePressed(params InputButton[] controls)
        {
            return false;
        }

        public bool WasReleased(params InputButton[] controls)
        {
            return false;
        }

        /// <summary>
        /// The release queries return false as well, so no button reads as up or as let go while
        /// this capture answers.
        /// </summary>
        public bool IsReleased(params InputButton[] controls)
        {
            return false;
        }

        public bool AreReleased(params InputButton[] controls)
        {
            return false;
        }

        public bool WereReleased(params InputButton[] controls)
        {
            return false;
        }

        public bool WasDirectionPressed
        {
            get { return false; }
        }

        public bool IsDirectionPressed
        {
            get { return false; }
        }

        public bool WasDirectionReleased
        {
            get { return false; }
        }

        /// <summary>
        /// Stays false even though IsDirectionPressed is false too; it is not derived as the
        /// negation of IsDirectionPressed.
        /// </summary>
        public bool IsDirectionReleased
        {
            get { return false; }
        }

        public Vector2 Direction
        {
            get { return Vector2.zero; }
        }

        public bool WasCameraDirectionPressed
        {
            get { return false; }
        }

        public Vector2 CameraDirection
        {
            get { return Vector2.zero; }
        }

        public bool CameraRight
        {
            get { return false; }
        }

        public bool CameraLeft
        {
            get { return false; }
        }

        public bool CameraUp
        {
            get { return false; }
        }

        public bool CameraDown
        {
            get { return false; }
        }

        public bool MenuUp
        {
            get { return false; }
        }

        public bool MenuDown
        {
            get { return false; }
        }

        public bool MenuRight
        {
            get { return false; }
        }

        public bool MenuLeft
        {
            get { return false; }
        }

        public bool MenuAccept
        {
            get { return false; }
        }

        public bool MenuAcceptReleased
        {
            get { return false; }
        }

        public bool MenuCancel
        {
            get { return false; }
        }

        public bool MenuCancelReleased
        {
            get { return false; }
        }

        /// <summary>
        /// A hub without devices. Asked for a device it gives the empty keyboard
        /// (KeyboardInputDevice.NullDevice); its subscriptions never call back.
        /// </summary>
        private class NullHub : InputHub
        {
            /// <summary>
            /// Created once per hub and returned for every button, so each caller reads the same
            /// instance.
            /// </summary>
            private readonly NullInputGroupImpl nullInputGroup = new NullInputGroupImpl();

            public void Initialize()
            {
            }

            public void Update()
            {
            }

            public string Name
            {
                get { return string.Empty; }
            }

            public InputGroup GetControl(InputButton button)
            {
                return nullInputGroup;
            }

            public bool WasInputEscapePressed
            {
                get { return false; }
            }

            public bool WasAnyButtonPressed
            {
                get { return false; }
            }

            public bool WasAnyInputReceived
            {
                get { return false; }
            }

            public void ClearButton(InputButton button)
            {
            }

            /// <summary>
            /// ClearControl and SetControl change nothing, so a later GetControl for that button
            /// still returns the empty group.
            /// </summary>
            public void ClearControl(InputButton button, PlatformControl platformControl)
            {
            }

            public void SetControl(InputButton button, PlatformControl platformControl)
            {
            }

            /// <summary>
            /// True for any control, so a check for a clash with an existing binding never finds
            /// one.
            /// </summary>
            public bool IsControlFree(PlatformControl platformControl)
            {
                return true;
            }

            public void SaveConfiguration()
            {
            }

            public void ResetConfiguration()
            {
            }

            /// <summary>
            /// Each call builds a new HybridContent holding the whole text as one appended piece,
            /// with no button names put in.
            /// </summary>
            public HybridContent ReplaceButtonNames(string text)
            {
                HybridContent content = new HybridContent();
                content.Append(text);
                return content;
            }

            /// <summary>
            /// Both device counts are 0, and the names array below is empty, so a loop over the
            /// devices runs no times.
            /// </summary>
            public int AvailableDeviceModels
            {
                get { return 0; }
            }

            public string[] AvailableDevicesNames
            {
                get { return new string[0]; }
            }

            public int AvailableDevices
            {
                get { return 0; }
            }

            public IVirtualInputDevice GetDevice(int idx)
            {
                // idx is not checked, so any index, even a negative one, returns the keyboard's
                // null device.
                return KeyboardInputDevice.NullDevice;
            }

            public void Reset()
            {
            }

            public void Release()
            {
            }

            /// <summary>
            /// The action is never stored, so it can't be called; disposing the returned object
            /// only runs an empty lambda, and each call returns a new one.
            /// </summary>
            public IDisposable SubscribeToDeviceConnected(Action<IVirtualInputDevice> action)
            {
                return Disposable.Create(() => { });
            }

            /// <summary>
            /// Same as the connect subscription: the action is dropped, and a new, empty disposable
            /// is returned.
            /// </summary>
            public IDisposable SubscribeToDeviceDisconnected(Action<IVirtualInputDevice> action)
            {
                return Disposable.Create(() => { });
            }
        }
    }
}
