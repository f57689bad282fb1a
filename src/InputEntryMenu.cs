using PlatformIndependent.Input;

/// <summary>
/// The prompt that binds a new control to one game button: InputConfigField fills in which
/// device, which button and which field to refresh, and the platform's implementation catches
/// the control pressed.
/// </summary>
public abstract class InputEntryMenu : Menu
{
    public IVirtualInputDevice device;

    public InputButton gameButton;

    public InputConfigField field;

    public InputEntryMenuImpl Implementation
    {
        get { return this as InputEntryMenuImpl; }
    }
}
