/*
 * Combines up to five input sources into one logical button or axis: a Unity input-manager axis, a
 * primary and an alternate keyboard key, and a primary and an alternate InControl control. The
 * axis and the controls keep their previous and current values, so Update must run once per frame
 * before the state properties are read. Keys query Unity's Input directly each time, so they need
 * no update. The group reports pressed if any bound source is pressed, and its value is the
 * largest of the source values, with 0 for a source that is not bound.
 */
using InControl;
using UnityEngine;
using QuavoVio.Extensions.InControlExt;

public class InputGroupPC : PlatformIndependent.Input.InputGroup
{
    /// <summary>
    /// Reads a named Unity input axis and keeps only its positive direction. Values at or below the
    /// dead zone become 0, and values above it are rescaled so the output starts at 0 just past the
    /// dead zone.
    /// </summary>
    private class RawAxis
    {
        bool inverted = false;
        /// <summary>
        /// The constructor always overwrites this field, so the initializer value is never used.
        /// </summary>
        float deadZone = 0.05f;

        public RawAxis(string axis, bool inverted = false, float deadZone = 0.1f)
        {
            this.Axis = axis;
            this.Inverted = inverted;
            this.deadZone = Mathf.Clamp01(deadZone);
            this.PrevValue = 0f;
            this.CurrentValue = 0f;
        }

        public string Axis
        {
            get;
            private set;
        }

        public float DeadZone
        {
            get { return deadZone; }
        }

        /// <summary>
        /// Scales down the two mouse axes so mouse motion gives smaller values than other axes.
        /// </summary>
        float MouseModifier
        {
            get { return Axis == GameInput.MouseAxisX || Axis == GameInput.MouseAxisY ? 0.15f : 1f; }
        }

        public bool Inverted
        {
            get
            {
                return inverted;
            }

            private set
            {
                inverted = value;
            }
        }

        private float PrevValue
        {
            get;
            set;
        }

        private float CurrentValue
        {
            get;
            set;
        }

        /// <summary>
        /// Shifts the current value into the previous slot first, so State/LastState and
        /// WasPressed/WasReleased compare this frame with the one before.
        /// </summary>
        public void Update()
        {
            PrevValue = CurrentValue;

            float axisValue = Input.GetAxis(Axis);
            if (Inverted)
            {
                axisValue *= -1f;
            }

            // Negative readings, including those of an inverted axis pushed the other way, fall
            // into this branch's else case and give 0.
            if (axisValue > DeadZone)
            {
                // Example with a dead zone of 0.1 and a reading of 0.55: (1 × 0.45) / 0.9 = 0.5.
                // For a mouse axis the same reading gives 0.15 × 0.45 / 0.9 = 0.075.
                CurrentValue = (MouseModifier * (axisValue - DeadZone)) / (1f - DeadZone);
            }
            else
            {
                CurrentValue = 0f;
            }
        }

        public bool State
        {
            get
            {
                return CurrentValue != 0f;
            }
        }

        public bool LastState
        {
            get
            {
                return PrevValue != 0f;
            }
        }

        public float Value
        {
            get
            {
                return CurrentValue;
            }
        }

        public float LastValue
        {
            get
            {
                return PrevValue;
            }
        }

        public bool HasChanged
        {
            get
            {
                // Approximately is used because small float differences between frames should not
                // count as a change.
                return !Mathf.Approximately(PrevValue, CurrentValue);
            }
        }

        public bool IsPressed
        {
            get
            {
                return State;
            }
        }

        public bool WasPressed
        {
            get
            {
                return State && !LastState;
            }
        }

        public bool WasReleased
        {
            get
            {
                return !State && LastState;
            }
        }
    }

    /// <summary>
    /// Wraps one KeyCode and reads its state straight from Unity's Input on every access, so it
    /// needs no Update call and Value is always 0 or 1.
    /// </summary>
    private class Key
    {
        public Key(KeyCode key)
        {
            KeyVal = key;
        }

        public KeyCode KeyVal
        {
            get;
            private set;
        }

        public bool State
        {
            get
            {
                return Input.GetKey(KeyVal);
            }
        }

        public bool LastState
        {
            get
            {
                // Rebuilds the previous frame's state from this frame's edge events: a key that
                // went down this frame was up before, a key that went up was down before, and
                // otherwise it is unchanged.
                return Input.GetKeyDown(KeyVal) ? false : (Input.GetKeyUp(KeyVal) ? true : State);
            }
        }

        public float Value
        {
            get
            {
                return State ? 1 : 0;
            }
        }

        public float LastValue
        {
            get
            {
                return LastState ? 1 : 0;
            }
        }

        public bool HasChanged
        {
            get
            {
                return LastState != State;
            }
        }

        public bool IsPressed
        {
            get
            {
                return Input.GetKey(KeyVal);
            }
        }

        public bool WasPressed
        {
            get
            {
                return Input.GetKeyDown(KeyVal);
            }
        }

        public bool WasReleased
        {
            get
            {
                return Input.GetKeyUp(KeyVal);
            }
        }
    }

    /// <summary>
    /// Reads an InControl control with optional inversion and a dead zone. Only values above the
    /// dead zone count as pressed.
    /// </summary>
    private class Control
    {
        bool inverted = false;
        float deadZone = 0.1f;

        public Control(InputControl control, bool inverted = false, float deadZone = 0.1f)
        {
            this.ControlVal = control;
            // For controls where IsButton returns true, Inverted stays false whatever was passed
            // in.
            if(!control.IsButton())
            {
                this.Inverted = inverted;
            }
            this.deadZone = Mathf.Clamp01(deadZone);
            this.PrevValue = 0f;
            this.CurrentValue = 0f;
        }

        public InputControl ControlVal
        {
            get;
            private set;
        }

        public float DeadZone
        {
            get { return deadZone; }
        }

        private float PrevValue
        {
            get;
            set;
        }

        private float CurrentValue
        {
            get;
            set;
        }

        public bool Inverted
        {
            get
            {
                return inverted;
            }

            private set
            {
                inverted = value;
            }
        }

        public void Update()
        {
            PrevValue = CurrentValue;

            // Inverting flips the sign, so an inverted binding responds to the negative side of
            // the control.
            float val = ControlVal.Value * (!Inverted ? 1 : -1);
            // Example: a stick at -0.82 bound inverted with a dead zone of 0.1 gives 0.82, and
            // (0.82 - 0.1) / 0.9 = 0.8.
            if(val > deadZone)
            {
                CurrentValue = (val - deadZone) / (1f - deadZone);
            }
            else
            {
                CurrentValue = 0f;
            }
        }

        public bool State
        {
            get
            {
                return CurrentValue > 0f;
            }
        }

        public bool LastState
        {
            get
            {
                return PrevValue > 0f;
            }
        }

        public float Value
        {
            get
            {
                return CurrentValue;
            }
        }

        public float LastValue
        {
            get
            {
                return PrevValue;
            }
        }

        public bool HasChanged
        {
            get
            {
                return !Mathf.Approximately(PrevValue, CurrentValue);
            }
        }

        public bool IsPressed
        {
            get
            {
                return State;
            }
        }

        public bool WasPressed
        {
            get
            {
                return !LastState && State;
            }
        }

        public bool WasReleased
        {
            get
            {
                return LastState && !State;
            }
        }
    }

    /// <summary>
    /// Each slot is null while unbound. All aggregate properties check the matching Has* flag
    /// before touching a slot.
    /// </summary>
    private RawAxis axis = null;
    private Key key = null;
    private Key altKey = null;
    private Control control = null;
    private Control altControl = null;

    public InputGroupPC() : base()
    {

    }

    public bool HasAxis { get { return axis != null; } }
    public bool HasKey { get { return key != null; } }
    public bool HasAltKey { get { return altKey != null; } }
    public bool HasControl { get { return control != null; } }
    public bool HasAltControl { get { return altControl != null; } }

    public bool IsControlButton { get { return control.ControlVal.IsButton(); } }
    public bool IsAltControlButton { get { return altControl.ControlVal.IsButton(); } }

    public string AxisName { get { return HasAxis ? axis.Axis : "-"; } }
    public bool AxisInverted { get { return axis.Inverted; } }
    public float AxisDeadZone { get { return axis.DeadZone; } }

    /// <summary>
    /// Returns the enum value 0 (KeyCode.None) when no key is bound.
    /// </summary>
    public KeyCode KeyCode { get { return HasKey ? key.KeyVal : 0; } }
    public string KeyName { get { return HasKey ? key.KeyVal.ToString() : "-"; } }

    public KeyCode AltKeyCode { get { return HasAltKey ? altKey.KeyVal : 0; } }
    public string AltKeyName { get { return HasAltKey ? altKey.KeyVal.ToString() : "-"; } }

    /// <summary>
    /// Shows a "-" prefix for an inverted binding, and a bare "-" when nothing is bound.
    /// </summary>
    public string ControlName { get { return HasControl ? (control.Inverted ? "-" + control.ControlVal.Handle : control.ControlVal.Handle) : "-"; } }
    public InputControlType ControlTarget { get { return control.ControlVal.Target; } }
    public bool ControlInverted { get { return control.Inverted; } }
    public float ControlDeadZone { get { return control.DeadZone; } }

    public string AltControlName { get { return HasAltControl ? (altControl.Inverted ? "-" + altControl.ControlVal.Handle : altControl.ControlVal.Handle) : "-"; } }
    public InputControlType AltControlTarget { get { return altControl.ControlVal.Target; } }
    public bool AltControlInverted { get { return altControl.Inverted; } }
    public float AltControlDeadZone { get { return altControl.DeadZone; } }

    public void SetAxis(string axis, bool inverted = false, float deadZone = 0.1f)
    {
        this.axis = new RawAxis(axis, inverted, deadZone);
    }

    public void ClearAxis()
    {
        this.axis = null;
    }

    public void SetKey(KeyCode key)
    {
        // If the requested key already sits in the alternate slot, that Key moves to the primary
        // slot and the alternate slot is emptied, so one key is never bound in both slots.
        if (HasAltKey && altKey.KeyVal == key)
        {
            this.key = altKey;
            this.altKey = null;
        }
        else
        {
            this.key = new Key(key);
        }
    }

    public void ClearKey()
    {
        this.key = null;
    }

    public void SetAltKey(KeyCode key)
    {
        // Mirror of SetKey: taking the primary key for the alternate slot empties the primary
        // slot.
        if (HasKey && this.key.KeyVal == key)
        {
            this.altKey = this.key;
            this.key = null;
        }
        else
        {
            this.altKey = new Key(key);
        }
    }

    public void ClearAltKey()
    {
        this.altKey = null;
    }

    public void SetControl(InputControl inputControl, bool positive = true, float deadZone = 0.1f)
    {
        // Control stores Inverted as !positive, so this test matches when the alternate slot holds
        // the same control in the same direction. Example: the alternate slot holds stick X with
        // Inverted true, and SetControl(stickX, false) sees true != false, so the alternate slot
        // is cleared. Both branches then bind the same new Control.
        if (HasAltControl && altControl.ControlVal == inputControl && altControl.Inverted != positive)
        {
            control = new Control(inputControl, !positive, deadZone);
            altControl = null;
        }
        else
        {
            control = new Control(inputControl, !positive, deadZone);
        }
    }

    public void ClearControl()
    {
        control = null;
    }

    public void SetAltControl(InputControl inputControl, bool positive = true, float deadZone = 0.1f)
    {
        // Mirror of SetControl: the same control in the same direction is removed from the primary
        // slot.
        if (HasControl && control.ControlVal == inputControl && control.Inverted != positive)
        {
            altControl = new Control(inputControl, !positive, deadZone);
            control = null;
        }
        else
        {
            altControl = new Control(inputControl, !positive, deadZone);
        }
    }

    public void ClearAltControl()
    {
        this.altControl = null;
    }

    public override string[] Names
    {
        get
        {
            // Names are added in a fixed order: control, alternate control, axis, key, alternate
            // key. Unbound slots are skipped.
            var names = new System.Collections.Generic.List<string>(6);

            if (HasControl)
            {
                names.Add(ControlName);
            }

            if (HasAltControl)
            {
                names.Add(AltControlName);
            }

            if (HasAxis)
            {
                names.Add(AxisName);
            }

            if (HasKey)
            {
                names.Add(KeyName);
            }

            if (HasAltKey)
            {
                names.Add(AltKeyName);
            }

            return names.ToArray();
        }
    }

    public override bool State
    {
        get
        {
            // The group is pressed if any bound source is pressed.
            return (HasAxis && axis.State) || (HasKey && key.State) || (HasAltKey && altKey.State) || (HasControl && control.State) || (HasAltControl && altControl.State);
        }
    }

    public override bool LastState
    {
        get
        {
            return (HasAxis && axis.LastState) || (HasKey && key.LastState) || (HasAltKey && altKey.LastState) || (HasControl && control.LastState) || (HasAltControl && altControl.LastState);
        }
    }

    public override float Value
    {
        get
        {
            // Takes the largest source value. Example: a held key (1) and a control at 0.4 give 1,
            // and unbound slots add 0.
            return Mathf.Max
            (
                HasAxis ? axis.Value : 0f,
                HasKey ? key.Value : 0f,
                HasAltKey ? altKey.Value : 0f,
                HasControl ? control.Value : 0f,
                HasAltControl ? altControl.Value : 0f
            );
        }
    }

    public override float LastValue
    {
        get
        {
            return Mathf.Max
            (
                HasAxis ? axis.LastValue : 0f,
                HasKey ? key.LastValue : 0f,
                HasAltKey ? altKey.LastValue : 0f,
                HasControl ? control.LastValue : 0f,
                HasAltControl ? altControl.LastValue : 0f
            );
        }
    }

    public override bool HasChanged
    {
        get
        {
            return (HasAxis && axis.HasChanged) || (HasKey && key.HasChanged) || (HasAltKey && altKey.HasChanged) || (HasControl && control.HasChanged) || (HasAltControl && altControl.HasChanged);
        }
    }

    public override bool IsPressed
    {
        get
        {
            return (HasAxis && axis.IsPressed) || (HasKey && key.IsPressed) || (HasAltKey && altKey.IsPressed) || (HasControl && control.IsPressed) || (HasAltControl && altControl.IsPressed);
        }
    }

    public override bool WasPressed
    {
        get
        {
            return (HasAxis && axis.WasPressed) || (HasKey && key.WasPressed) || (HasAltKey && altKey.WasPressed) || (HasControl && control.WasPressed) || (HasAltControl && altControl.WasPressed);
        }
    }

    public override bool WasReleased
    {
        get
        {
            return (HasAxis && axis.WasReleased) || (HasKey && key.WasReleased) || (HasAltKey && altKey.WasReleased) || (HasControl && control.WasReleased) || (HasAltControl && altControl.WasReleased);
        }
    }

    /// <summary>
    /// Keys read Unity's Input live, so only the axis and the two controls need their per-frame
    /// value shift here.
    /// </summary>
    public override void Update()
    {
        if(HasAxis) axis.Update();
        if(HasControl) control.Update();
        if(HasAltControl) altControl.Update();
    }
}
