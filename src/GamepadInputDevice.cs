/*
 * Builds and keeps the gamepad side of the input layer: a map from each InputButton to an
 * InputGroupPC that holds up to one primary and one alternative InControl binding. CreateDevice
 * picks one configuration source, and LoadConfiguration turns its lines into bindings through
 * SetControl. Update must run each frame before the WasAny flags are read. Rebinding goes through
 * SetControl, ClearControl and ClearButton, and SaveConfiguration writes the map to a per-device
 * file that CreateDevice looks for first next time. ReplaceButtonNames reads the same map through
 * GetControl to put control names into text.
 */
using System;
using System.Collections.Generic;
using System.Text;

using InControl;

using PlatformIndependent.Input;

using LocaleLib;

using VirtualFiles;

using Multiplatform;

using Object = UnityEngine.Object;


public class GamepadInputDevice : IVirtualInputDevice
{
    #region Constructor
    private GamepadInputDevice(InputDevice inputDevice)
    {
        device = inputDevice;
    }
    #endregion


    #region Creation
    /// <summary>
    /// Picks one source, in order: the per-device file "input&lt;Name&gt;.brw" from an earlier
    /// SaveConfiguration, then the built-in unknown-gamepad resource if InControl does not
    /// recognise the device, then the user's custom gamepad file, then the shipped default. A
    /// device with a saved file uses it even when it is unknown. Writable sources go through the
    /// fallback chain in LoadConfiguration; read-only ones only log on failure.
    /// </summary>
    public static GamepadInputDevice CreateDevice(InputDevice device)
    {
        GamepadInputDevice gamepad = new GamepadInputDevice(device);

        string inputConfigurationFilename = "input" + device.Name + ".brw";

        IFileProvider fileProvider = FileProvider.Instance;
        if (fileProvider.ExistsFile(inputConfigurationFilename))
        {
            LoadConfiguration(gamepad, fileProvider.GetFile(inputConfigurationFilename));
        }
        else if (!device.IsKnown)
        {
            LoadReadOnlyConfiguration(gamepad,
                    new TextAssetFile(UnityEngine.Resources.Load<UnityEngine.TextAsset>("defaults/inputGamepadUnknown")));
        }
        else if (fileProvider.ExistsCustomFile(DataFile.Gamepad))
        {
            LoadConfiguration(gamepad, fileProvider.GetCustomFile(DataFile.Gamepad));
        }
        else
        {
            LoadReadOnlyConfiguration(gamepad,
                    fileProvider.GetDefaultFile(DataFile.Gamepad));
        }

        return gamepad;
    }

    /// <summary>
    /// Tries the file contents first, then the backup if there is one, then the defaults. Whatever
    /// lines were parsed before the failure stay bound, because LoadConfiguration adds bindings as
    /// it goes.
    /// </summary>
    private static void LoadConfiguration(GamepadInputDevice gamepad, IWritableFile file)
    {
        try
        {
            gamepad.LoadConfiguration(file.Contents);
        }
        catch
        {
            UnityEngine.Debug.LogError("Error loading custom gamepad configuration");

            if (file.HasBackup)
            {
                try
                {
                    gamepad.LoadConfiguration(file.Backup);
                }
                catch
                {
                    UnityEngine.Debug.LogError("Error loading backup. Loading defaults");
                    LoadReadOnlyConfiguration(gamepad,
                            VirtualFiles.FileProvider.Instance.GetDefaultFile(DataFile.Gamepad));
                }
            }
            else
            {
                LoadReadOnlyConfiguration(gamepad,
                        VirtualFiles.FileProvider.Instance.GetDefaultFile(DataFile.Gamepad));
            }
        }
    }

    /// <summary>
    /// Any parse failure is logged and swallowed, so the device keeps whatever lines parsed before
    /// the error, or no bindings at all.
    /// </summary>
    private static void LoadReadOnlyConfiguration(GamepadInputDevice gamepad, IReadableFile file)
    {
        try
        {
            gamepad.LoadConfiguration(file.Contents);
        }
        catch
        {
            UnityEngine.Debug.LogError("Error loading default gamepad configuration");
        }
    }
    #endregion


    #region Accessors
    public string Name
    {
        get { return Device.Name; }
    }

    public InControl.InputDevice Device
    {
        get { return device; }
    }

    /// <summary>
    /// When the platform swaps accept and cancel, a request for one returns the other's group, so
    /// callers keep asking for MenuAccept regardless of platform. An unbound button gives a
    /// NullInputGroupImpl rather than null.
    /// </summary>
    public InputGroup GetControl(InputButton control)
    {
        InputButton finalControl = control;
        if (control == InputButton.MenuAccept)
        {
            if (Platform.Current.IsAcceptSwapped)
                finalControl = InputButton.MenuCancel;
        }
        else if (control == InputButton.MenuCancel && Platform.Current.IsAcceptSwapped)
        {
            finalControl = InputButton.MenuAccept;
        }

        int mappingIndex = (int)finalControl;

        if (mappings.ContainsKey(mappingIndex))
            return mappings[mappingIndex];

        return new NullInputGroupImpl();
    }
    #endregion


    #region Player Input
    /// <summary>
    /// This is not needed for the gamepad
    /// </summary>
    public void Initialize()
    {

    }

    /// <summary>
    /// Both flags are cleared first, so they describe only this call's frame. A group that was
    /// pressed always counts as input received, but counts as a button press only if its primary or
    /// alternative target is a button type.
    /// </summary>
    public void Update()
    {
        wasAnyButtonPressed = false;
        wasAnyInputReceived = false;

        foreach (InputGroupPC group in mappings.Values)
        {
            if (group == null)
                continue;

            group.Update();

            if (group.WasPressed)
            {
                wasAnyInputReceived = true;
                if (GroupIsButton(group))
                    wasAnyButtonPressed = true;
            }
        }
    }

    /// <summary>
    /// A group whose primary is an axis but whose alternative is a button still counts as a button.
    /// </summary>
    private bool GroupIsButton(InputGroupPC group)
    {
        return group.HasControl && IsControlTypeButton(group.ControlTarget)
            || group.HasAltControl && IsControlTypeButton(group.AltControlTarget);
    }

    private bool IsControlTypeButton(InputControlType controlType)
    {
        switch (controlType)
        {
            case InputControlType.Action1:
            case InputControlType.Action2:
            case InputControlType.Action3:
            case InputControlType.Action4:
            case InputControlType.Button0:
            case InputControlType.Button1:
            case InputControlType.Button2:
            case InputControlType.Button3:
            case InputControlType.Button4:
            case InputControlType.Button5:
            case InputControlType.Button6:
            case InputControlType.Button7:
            case InputControlType.Button8:
            case InputControlType.Button9:
            case InputControlType.Button10:
            case InputControlType.Button11:
            case InputControlType.Button12:
            case InputControlType.Button13:
            case InputControlType.Button14:
            case InputControlType.Button15:
            case InputControlType.Button16:
            case InputControlType.Button17:
            case InputControlType.Button18:
            case InputControlType.Button19:
            case InputControlType.Start:
            case InputControlType.Select:
            case InputControlType.View:
                return true;
        }

        return false;
    }
    #endregion


    #region Input Detection
    public bool WasAnyButtonPressed
    {
        get { return wasAnyButtonPressed; }
    }

    public bool WasAnyInputReceived
    {
        get { return wasAnyInputReceived; }
    }

    /// <summary>
    /// True for the device's Menu control or for the keyboard Escape key. The null check covers
    /// devices that have no Menu control.
    /// </summary>
    public bool WasInputEscapePressed
    {
        get
        {
            return Device.GetControl(InControl.InputControlType.Menu) != null
                       && Device.GetControl(InControl.InputControlType.Menu).WasPressed
                || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape);
        }
    }
    #endregion


    #region Changing the bindings
    /// <summary>
    /// Removes the whole group, both primary and alternative, so GetControl will then return the
    /// null group.
    /// </summary>
    public void ClearButton(InputButton button)
    {
        if (mappings.ContainsKey((int)button))
            mappings.Remove((int)button);
    }

    /// <summary>
    /// Only a binding whose target matches is cleared, and the primary is checked before the
    /// alternative, so a control bound in both slots loses only the primary here. The group stays
    /// in the map even if both slots end up empty. Keyboard and mouse controls throw, and an
    /// unbound button does nothing.
    /// </summary>
    public void ClearControl(InputButton button, PlatformControl platformControl)
    {
        PlatformControlImpl gamepadPlatformControl = (PlatformControlImpl)platformControl;

        if (mappings.ContainsKey((int)button))
        {
            InputGroupPC inputGroup = mappings[(int)button];

            switch (gamepadPlatformControl.TypeOfControl)
            {
                case PlatformControlImpl.ControlType.Control:
                    if (inputGroup.HasControl
                            && inputGroup.ControlTarget == gamepadPlatformControl.Control.Target)
                    {
                        inputGroup.ClearControl();
                    }
                    else if (inputGroup.HasAltControl
                            && inputGroup.AltControlTarget == gamepadPlatformControl.Control.Target)
                    {
                        inputGroup.ClearAltControl();
                    }
                    break;
                case PlatformControlImpl.ControlType.Key:
                case PlatformControlImpl.ControlType.Axis:
                    throw new InvalidOperationException("Cannot clear a keyboard/mouse control for the gamepad");
                default:
                    throw new InvalidOperationException("Unknown platform dependent control type '" +
                                                        gamepadPlatformControl.TypeOfControl + "'");
            }
        }
    }

    public void SetControl(InputButton button, PlatformControl platformControl)
    {
        PlatformControlImpl gamepadPlatformControl = (PlatformControlImpl)platformControl;

        switch (gamepadPlatformControl.TypeOfControl)
        {
            case PlatformControlImpl.ControlType.Control:
                SetControl(button, gamepadPlatformControl.Control, gamepadPlatformControl.Alternative,
                        gamepadPlatformControl.Positive);
                break;
            case PlatformControlImpl.ControlType.Key:
            case PlatformControlImpl.ControlType.Axis:
                throw new InvalidOperationException("Cannot set a keyboard/mouse control for the gamepad");
            default:
                throw new InvalidOperationException("Unknown platform dependent control type '" +
                                                    gamepadPlatformControl.TypeOfControl + "'");
        }
    }

    /// <summary>
    /// Creates the group on first use. A primary binding for Forward, Backward, Left or Right is
    /// also written as the alternative of the matching menu direction with dead zone 0.9, so moving
    /// a menu needs the stick pushed almost fully. This overwrites any alternative that menu
    /// direction already had. The recursion stops after one step because alternative bindings never
    /// recurse.
    /// </summary>
    private void SetControl(InputButton control, InControl.InputControl mapping, bool alternative = false,
                            bool positive = true, float deadZone = 0.1f)
    {
        int index = (int)control;
        if (!mappings.ContainsKey(index))
            mappings.Add(index, new InputGroupPC());
        
        if (alternative)
        {
            mappings[index].SetAltControl(mapping, positive, deadZone);
        }
        else
        {
            mappings[index].SetControl(mapping, positive, deadZone);

            if (control == InputButton.Forward)
                SetControl(InputButton.MenuUp, mapping, true, positive, 0.9f);
            else if (control == InputButton.Backward)
                SetControl(InputButton.MenuDown, mapping, true, positive, 0.9f);
            else if (control == InputButton.Left)
                SetControl(InputButton.MenuLeft, mapping, true, positive, 0.9f);
            else if (control == InputButton.Right)
                SetControl(InputButton.MenuRight, mapping, true, positive, 0.9f);
        }
    }
    #endregion


    #region Status checking
    public bool IsControlFree(PlatformControl platformControl)
    {
        PlatformControlImpl gamepadControl = (PlatformControlImpl)platformControl;

        switch (gamepadControl.TypeOfControl)
        {
            case PlatformControlImpl.ControlType.Control:
                return IsGamepadControlFree(gamepadControl.Control);
            case PlatformControlImpl.ControlType.Key:
            case PlatformControlImpl.ControlType.Axis:
                throw new InvalidOperationException("Cannot check a keyboard/mouse control for the gamepad");
            default:
                throw new InvalidOperationException("Unknown platform dependent control type '" +
                                                    gamepadControl.TypeOfControl + "'");
        }
    }

    /// <summary>
    /// Controls are compared by Target only, so direction and dead zone do not matter. Any group
    /// using the target in either slot makes it taken.
    /// </summary>
    private bool IsGamepadControlFree(InControl.InputControl control)
    {
        foreach (InputGroupPC group in mappings.Values)
        {
            if (group.HasControl && group.ControlTarget == control.Target
                    || group.HasAltControl && group.AltControlTarget == control.Target)
                return false;
        }
        return true;
    }


    /// <summary>
    /// Clears the map first so no custom bindings survive. It calls the instance loader directly,
    /// so a bad default file throws to the caller instead of being logged, and nothing is saved.
    /// </summary>
    public void ResetConfiguration()
    {
        mappings.Clear();
        string text = FileProvider.Instance.GetDefaultFile(DataFile.Gamepad).Contents;
        LoadConfiguration(text);
    }

    /// <summary>
    /// One line per bound slot, as "Button:control,Target,Inverted,Alternative,DeadZone". For
    /// example, Jump on Action1, not inverted, dead zone 0.1, becomes
    /// "Jump:control,Action1,False,False,0.10". Groups with both slots empty write nothing.
    /// </summary>
    public void SaveConfiguration()
    {
        StringBuilder configuration = new StringBuilder();

        using (new InvariantCulture())
        {
            foreach (KeyValuePair<int, InputGroupPC> inputMapping in mappings)
            {
                InputButton button = (InputButton)inputMapping.Key;
                InputGroupPC inputGroup = inputMapping.Value;

                if (inputGroup.HasControl)
                {
                    configuration.AppendLine(string.Format(
                            "{0}:control,{1},{2},{3},{4:0.00}",
                            button, inputGroup.ControlTarget, inputGroup.ControlInverted, false, inputGroup.ControlDeadZone));
                }
                if (inputGroup.HasAltControl)
                {
                    configuration.AppendLine(string.Format(
                            "{0}:control,{1},{2},{3},{4:0.00}",
                            button, inputGroup.AltControlTarget, inputGroup.AltControlInverted, true, inputGroup.AltControlDeadZone));
                }
            }
        }

        // Same file name that CreateDevice checks first, so the saved map wins over every other
        // source next time.
        FileProvider.Instance.GetFile("input" + Device.Name + ".brw").ModifyContents(configuration.ToString());
    }

    /// <summary>
    /// Parses the format SaveConfiguration writes. Bindings are applied line by line, so an
    /// exception part way keeps the earlier lines bound. The static LoadConfiguration relies on
    /// that exception to try its fallbacks.
    /// </summary>
    private void LoadConfiguration(string text)
    {
        using (new InvariantCulture())
        {
            // Splitting on both endings and removing empty entries handles files saved with either
            // line ending, and blank lines.
            string[] configurationLines = text.Split(new[] {"\n", "\r\n"},
                                                    StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < configurationLines.Length; i++)
            {
                string[] lineContents = configurationLines[i].Split(new char[] {':'});
                // A line with no colon, or with more than one, is skipped with a warning rather
                // than aborting the load.
                if (lineContents.Length != 2)
                {
                    UnityEngine.Debug.LogWarning("Ignoring input entry '" + configurationLines[i] + "'");
                    continue;
                }
                
                string keyInput = lineContents[0];
                string data = lineContents[1];

                // An unknown button name makes Enum.Parse throw, which ends the whole load.
                InputButton mapping = (InputButton)(int)Enum.Parse(typeof(InputButton), keyInput);

                string[] context = data.Split(new char[] {','});
                // Entries other than "control" are ignored without a warning.
                switch (context[0])
                {
                case "control":
                    InputControlType inputControlType = (InputControlType)(int)Enum.Parse(typeof(InputControlType), context[1]);
                    // The third field holds the saved inverted flag, and it is negated into the
                    // positive argument. Tracing "Jump:control,Action1,False,False,0.10": inverted
                    // is !False, so true; alternative is false; deadZone is 0.1. That binds
                    // Action1 as the positive primary of Jump. Missing fields throw
                    // IndexOutOfRangeException.
                    bool inverted = !bool.Parse(context[2]);
                    bool alternative = bool.Parse(context[3]);
                    float deadZone = float.Parse(context[4]);

                    InputControl control = device.GetControl(inputControlType);

                    // Loading primary movement lines also rewrites the menu-direction alternatives
                    // through SetControl, so a later MenuUp alternative line in the file replaces
                    // that derived binding.
                    SetControl(mapping, control, alternative, inverted, deadZone);
                    break;
                }
            }
        }
    }
    #endregion


    #region Helper Methods
    /// <summary>
    /// Swaps placeholder tokens for the names of the bound controls and wraps the result in a
    /// HybridContent. Each token is replaced wherever it appears.
    /// </summary>
    public HybridContent ReplaceButtonNames(string text)
    {
        string newText = text;

        if (newText.Contains("MOVE_DIRECTION"))
        {
            // If Forward is on a stick, the whole set is named after that stick. Otherwise the
            // four directions are listed, for example "A, B, C" plus the translated " {And} " plus
            // "D" when the language uses spaces.
            if (GetControl(InputButton.Forward).Names[0].Contains("Right Stick"))
                newText = newText.Replace("MOVE_DIRECTION", Translator.Translate("{Right_Stick}"));
            else if (GetControl(InputButton.Forward).Names[0].Contains("Left Stick"))
                newText = newText.Replace("MOVE_DIRECTION", Translator.Translate("{Left_Stick}"));
            else if (Translator.CurrentLanguageConfig.UseSpaceSeparator)
                newText = newText.Replace("MOVE_DIRECTION", GetControl(InputButton.Forward).Names[0]
                        + ", " + GetControl(InputButton.Left).Names[0] + ", " + GetControl(InputButton.Backward).Names[0]
                        + Translator.Translate(" {And} ") + GetControl(InputButton.Right).Names[0]);
            else
                newText = newText.Replace("MOVE_DIRECTION", GetControl(InputButton.Forward).Names[0]
                        + "," + GetControl(InputButton.Left).Names[0] + "," + GetControl(InputButton.Backward).Names[0]
                        + Translator.Translate("{And}") + GetControl(InputButton.Right).Names[0]);
        }

        // Same rule as MOVE_DIRECTION, keyed on CameraUp and listing the four camera directions.
        if (newText.Contains("MOVE_CAMERA"))
        {
            if (GetControl(InputButton.CameraUp).Names[0].Contains("Right Stick"))
                newText = newText.Replace("MOVE_CAMERA", Translator.Translate("{Right_Stick}"));
            else if (GetControl(InputButton.CameraUp).Names[0].Contains("Left Stick"))
                newText = newText.Replace("MOVE_CAMERA", Translator.Translate("{Left_Stick}"));
            else if (Translator.CurrentLanguageConfig.UseSpaceSeparator)
                newText = newText.Replace("MOVE_CAMERA", GetControl(InputButton.CameraUp).Names[0]
                        + ", " + GetControl(InputButton.CameraLeft).Names[0] + ", " + GetControl(InputButton.CameraDown).Names[0]
                        + Translator.Translate(" {And} ") + GetControl(InputButton.CameraRight).Names[0]);
            else
                newText = newText.Replace("MOVE_CAMERA", GetControl(InputButton.CameraUp).Names[0]
                        + "," + GetControl(InputButton.CameraLeft).Names[0] + "," + GetControl(InputButton.CameraDown).Names[0]
                        + Translator.Translate("{And}") + GetControl(InputButton.CameraRight).Names[0]);
        }

        newText = newText.Replace("JUMP_BUTTON", GetControl(InputButton.Jump).Names[0]);
        newText = newText.Replace("EVADE_BUTTON", GetControl(InputButton.Evade).Names[0]);
        newText = newText.Replace("ATTACK_1", GetControl(InputButton.AttackSoft).Names[0]);
        newText = newText.Replace("ATTACK_2", GetControl(InputButton.AttackHard).Names[0]);

        // Without a special run key, RUN_BUTTON expands into the LEFT_WEAPON and RIGHT_WEAPON
        // tokens. This must happen before those tokens are replaced below, or they would stay in
        // the text.
        if (newText.Contains("RUN_BUTTON"))
        {
            if (GameInput.allowSpecialRunKey)
                newText = newText.Replace("RUN_BUTTON", GetControl(InputButton.Run).Names[0]);
            else
            {
                if (Translator.CurrentLanguageConfig.UseSpaceSeparator)
                {
                    newText = newText.Replace("RUN_BUTTON", "LEFT_WEAPON "
                        + Translator.Translate("{And}") + " RIGHT_WEAPON");
                }
                else
                {
                    newText = newText.Replace("RUN_BUTTON", "LEFT_WEAPON"
                        + Translator.Translate("{And}") + "RIGHT_WEAPON");
                }
            }
        }

        newText = newText.Replace("LEFT_WEAPON", GetControl(InputButton.WeaponLeft).Names[0]);
        newText = newText.Replace("RIGHT_WEAPON", GetControl(InputButton.WeaponRight).Names[0]);
        // With alternative weapon selection off, the token is removed rather than named.
        if (GameInput.alternativeWeaponSelection)
            newText = newText.Replace("CENTER_WEAPON", GetControl(InputButton.WeaponCentre).Names[0]);
        else
            newText = newText.Replace("CENTER_WEAPON", string.Empty);
        newText = newText.Replace("START_BUTTON", GetControl(InputButton.MenuStart).Names[0]);
        newText = newText.Replace("SELECT_BUTTON", GetControl(InputButton.MenuBack).Names[0]);

        newText = newText.Replace("CAMERA_ACTION", GetControl(InputButton.CameraAction).Names[0]);

        HybridContent hybridText = new HybridContent();
        hybridText.Append(newText);
        return hybridText;
    }
    #endregion


    #region Private Members
    /// <summary>
    /// Keyed by the int value of InputButton. It holds at most one group per button, and that group
    /// has a primary and an alternative slot.
    /// </summary>
    private Dictionary<int, InputGroupPC> mappings = new Dictionary<int, InputGroupPC>();
    private InputDevice device;
    private bool wasAnyButtonPressed;
    private bool wasAnyInputReceived;
    #endregion
}
