using UnityEngine;

namespace PlatformIndependent.Input
{
    /// <summary>
    /// The capture GameInput reads once it is set up: it owns the platform's input hub (the
    /// keyboard and the pads) and answers the game's queries from the hub's groups. A query given
    /// several buttons asks about any of them (Was, Is) or all of them (Were, Are).
    /// </summary>
    public class InputCapture : IInputCapture
    {
        private readonly InputHub hub = new InputHubPC();

        public InputHub Hub
        {
            get { return hub; }
        }

        public void Initialize()
        {
            hub.Initialize();
        }

        /// <summary>
        /// Called when a level is loaded; the bindings stay.
        /// </summary>
        public void Reset()
        {
            hub.Reset();
        }

        public void Release()
        {
            hub.Release();
        }

        public void SaveConfiguration()
        {
            hub.SaveConfiguration();
        }

        public void Update()
        {
            hub.Update();
        }

        public InputGroup GetControl(InputButton button)
        {
            return hub.GetControl(button);
        }

        public bool AnyButtonPressed
        {
            get { return hub.WasAnyButtonPressed; }
        }

        public bool AnyInputReceived
        {
            get { return hub.WasAnyInputReceived; }
        }

        #region Controls
        /// <summary>
        /// Any of the buttons went down this frame.
        /// </summary>
        public bool WasPressed(params InputButton[] controls)
        {
            foreach (InputButton control in controls)
            {
                if (GetControl(control).WasPressed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Any of the buttons is held.
        /// </summary>
        public bool IsPressed(params InputButton[] controls)
        {
            foreach (InputButton control in controls)
            {
                if (GetControl(control).IsPressed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// All the buttons are held (false when none is given).
        /// </summary>
        public bool ArePressed(params InputButton[] controls)
        {
            foreach (InputButton control in controls)
            {
                if (!GetControl(control).IsPressed)
                    return false;
            }
            return controls.Length > 0;
        }

        /// <summary>
        /// The buttons were held and none is any more: the last of them was let go this frame
        /// (a speech box goes back to normal typing speed at this).
        /// </summary>
        public bool WerePressed(params InputButton[] controls)
        {
            return AreReleased(controls) && WasReleased(controls);
        }

        /// <summary>
        /// Any of the buttons was let go this frame.
        /// </summary>
        public bool WasReleased(params InputButton[] controls)
        {
            foreach (InputButton control in controls)
            {
                if (GetControl(control).WasReleased)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Any of the buttons is up.
        /// </summary>
        public bool IsReleased(params InputButton[] controls)
        {
            foreach (InputButton control in controls)
            {
                if (!GetControl(control).IsPressed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// All the buttons are up (false when none is given).
        /// </summary>
        public bool AreReleased(params InputButton[] controls)
        {
            foreach (InputButton control in controls)
            {
                if (GetControl(control).IsPressed)
                    return false;
            }
            return controls.Length > 0;
        }

        /// <summary>
        /// All the buttons are up and the last of them was let go this frame.
        /// </summary>
        public bool WereReleased(params InputButton[] controls)
        {
            return AreReleased(controls) && WasReleased(controls);
        }
        #endregion

        #region Direction
        public bool WasDirectionPressed
        {
            get { return WasPressed(InputButton.Forward, InputButton.Backward, InputButton.Left, InputButton.Right); }
        }

        public bool IsDirectionPressed
        {
            get { return IsPressed(InputButton.Forward, InputButton.Backward, InputButton.Left, InputButton.Right); }
        }

        /// <summary>
        /// No direction is held any more, and one was let go this frame.
        /// </summary>
        public bool WasDirectionReleased
        {
            get { return WereReleased(InputButton.Forward, InputButton.Backward, InputButton.Left, InputButton.Right); }
        }

        public bool IsDirectionReleased
        {
            get { return !IsDirectionPressed; }
        }

        /// <summary>
        /// x from Left (-1) to Right (1), y from Backward (-1) to Forward (1).
        /// </summary>
        public Vector2 Direction
        {
            get { return Stick(InputButton.Forward, InputButton.Backward, InputButton.Left, InputButton.Right); }
        }
        #endregion

        #region Camera
        public bool WasCameraDirectionPressed
        {
            get { return WasPressed(InputButton.CameraUp, InputButton.CameraDown, InputButton.CameraLeft, InputButton.CameraRight); }
        }

        public Vector2 CameraDirection
        {
            get { return Stick(InputButton.CameraUp, InputButton.CameraDown, InputButton.CameraLeft, InputButton.CameraRight); }
        }

        public bool CameraRight
        {
            get { return GetControl(InputButton.CameraRight).IsPressed; }
        }

        public bool CameraLeft
        {
            get { return GetControl(InputButton.CameraLeft).IsPressed; }
        }

        public bool CameraUp
        {
            get { return GetControl(InputButton.CameraUp).IsPressed; }
        }

        public bool CameraDown
        {
            get { return GetControl(InputButton.CameraDown).IsPressed; }
        }

        /// <summary>
        /// Four buttons read as one stick. A diagonal of two full buttons is cut back to length 1,
        /// and a stick shorter than GameInput.deadZone reads as centred.
        /// </summary>
        private Vector2 Stick(InputButton up, InputButton down, InputButton left, InputButton right)
        {
            Vector2 stick = new Vector2(GetControl(right).Value - GetControl(left).Value,
                                        GetControl(up).Value - GetControl(down).Value);
            if (stick.sqrMagnitude > 1f)
            {
                stick = stick.normalized;
            }
            return stick.magnitude > GameInput.deadZone ? stick : Vector2.zero;
        }
        #endregion

        #region Menu
        // Menu moves, accepts and cancels count once per press.
        public bool MenuUp
        {
            get { return WasPressed(InputButton.MenuUp); }
        }

        public bool MenuDown
        {
            get { return WasPressed(InputButton.MenuDown); }
        }

        public bool MenuRight
        {
            get { return WasPressed(InputButton.MenuRight); }
        }

        public bool MenuLeft
        {
            get { return WasPressed(InputButton.MenuLeft); }
        }

        public bool MenuAccept
        {
            get { return WasPressed(InputButton.MenuAccept); }
        }

        public bool MenuAcceptReleased
        {
            get { return WasReleased(InputButton.MenuAccept); }
        }

        public bool MenuCancel
        {
            get { return WasPressed(InputButton.MenuCancel); }
        }

        public bool MenuCancelReleased
        {
            get { return WasReleased(InputButton.MenuCancel); }
        }
        #endregion
    }
}
