using InControl;
using PlatformIndependent.Input;
using UnityEngine;

/// <summary>
/// Implementation of an input mapping to a platform dependent control.
/// </summary>
/// <remarks>Struct stored in <see cref="InputGroupPC"/>.</remarks>
public struct PlatformControlImpl : PlatformControl
{
    #region Constructors

    /// <summary>
    /// Constructor for <see cref="InControl.InputControl"/> mappings.
    /// </summary>
    /// <param name="control">The <see cref="InControl.InputControl"/> to map to</param>
    /// <param name="positive">Signals whether the mapping is positive (not inverted)</param>
    /// <param name="alternative">Signals whether the mapping is an alternative one or
    /// not</param>
    public PlatformControlImpl(InputControl control, bool positive, bool alternative)
    {
        this.control = control;
        key = null;
        axis = null;
        this.positive = positive;
        this.alternative = alternative;
        deadZone = 0.0f;
    }

    /// <summary>
    /// Constructor for keyboard mappings.
    /// </summary>
    /// <param name="key">The keyboard key to map to</param>
    /// <param name="alternative">Signals whether the mapping is an alternative one or
    /// not</param>
    public PlatformControlImpl(KeyCode key, bool alternative)
    {
        control = null;
        this.key = key;
        axis = null;
        // Keys have no direction, so they always count as positive.
        this.positive = true;
        this.alternative = alternative;
        deadZone = 0.0f;
    }

    /// <summary>
    /// Constructor for axis mappings.
    /// </summary>
    /// <param name="axis">The axis to map to</param>
    /// <param name="positive">Signals whether the mapping is positive (not inverted)</param>
    /// <param name="alternative">Signals whether the mapping is an alternative one or
    /// not</param>
    public PlatformControlImpl(string axis, bool positive, bool alternative)
    {
        control = null;
        key = null;
        this.axis = axis;
        this.positive = positive;
        this.alternative = alternative;
        // Axis mappings default to a 0.1 dead zone, the same as the default of SetControlAxis.
        deadZone = 0.1f;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Which constructor was used is told apart by which field is non-null, as TypeOfControl shows.
    /// </summary>
    public enum ControlType
    {
        Control,
        Key,
        Axis
    }

    /// <summary>
    /// Retrieves the type of this mapping
    /// </summary>
    public ControlType TypeOfControl
    {
        get
        {
            // Control is checked before key, and Axis is whatever is left over. A default struct
            // therefore reports Axis, with a null axis name.
            if (control != null)
            {
                return ControlType.Control;
            }
            if (key != null)
            {
                return ControlType.Key;
            }
            return ControlType.Axis;
        }
    }

    /// <summary>
    /// Retrieves the InControl.InputControl to map to
    /// </summary>
    public InputControl Control
    {
        get { return control; }
    }

    /// <summary>
    /// Retrieves the keyboard key to map to
    /// </summary>
    public KeyCode Key
    {
        // This throws for non-key mappings because the nullable has no value, so check
        // TypeOfControl first.
        get { return key.Value; }
    }

    /// <summary>
    /// Retrieves the axis to map to
    /// </summary>
    public string Axis
    {
        get { return axis; }
    }

    /// <summary>
    /// Retrieves whether this mapping is uninverted or not.
    /// </summary>
    public bool Positive
    {
        get { return positive; }
    }

    /// <summary>
    /// Retrieves whether this is an alternative mapping or not.
    /// </summary>
    public bool Alternative
    {
        get { return alternative; }
    }

    /// <summary>
    /// Retrieves the deadZone for axis mappings. 0.0f for all other mappings.
    /// </summary>
    public float DeadZone { get { return deadZone; } }

    #endregion

    private InputControl control;
    private KeyCode? key;
    private string axis;
    private bool positive;
    private bool alternative;
    private float deadZone;
}
