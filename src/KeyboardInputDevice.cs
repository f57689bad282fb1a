using System;
using System.Collections.Generic;
using System.Text;
using LocaleLib;
using PlatformIndependent.Input;
using SimpleRx;
using UnityEngine;
using VirtualFiles;

/// <summary>
/// Implementation of an <see cref="IVirtualInputDevice"/> for the keyboard & mouse
/// controls.
/// </summary>
public class KeyboardInputDevice : IVirtualInputDevice
{
    private static KeyboardInputDevice nullDevice = new KeyboardInputDevice();

    /// <summary>
    /// The input group for all empty mappings
    /// </summary>
    private NullInputGroupImpl nullInputGroup = new NullInputGroupImpl();

    /// <summary>
    /// Mappings of an <see cref="InputButton"/> to an <see cref="InputGroupPC"/> of
    /// <see cref="InControl.InputControl"/>s
    /// </summary>
    private Dictionary<int, InputGroupPC> mappings = new Dictionary<int, InputGroupPC>();

    private bool cameraMouse = false;

    private IDisposable cameraMovementDisposer;
    private bool wasAnyInputReceived;


    /// <summary>
    /// Private constructor to prevent direct instantiating
    /// </summary>
    private KeyboardInputDevice()
    {
    }

    public static KeyboardInputDevice CreateDevice()
    {
        KeyboardInputDevice newDevice = new KeyboardInputDevice();
        newDevice.Initialize();
        return newDevice;
    }

    /// <summary>
    /// A static instance of an <see cref="IVirtualInputDevice"/> that is empty and can
    /// be used when there is no real input device.
    /// </summary>
    public static KeyboardInputDevice NullDevice
    {
        get { return nullDevice; }
    }

    /// <summary>
    /// The current name of the device.
    /// </summary>
    public string Name
    {
        get { return Translator.Translate("{Menu_KeyboardAndMouse}"); }
    }

    /// <summary>
    /// Returns the corresponding <see cref="InputGroupPC"/> to the given
    /// <see cref="InputButton"/> if it is mapped at the moment, otherwise a
    /// <see cref="NullInputGroupImpl"/>.
    /// </summary>
    /// <param name="control">The button</param>
    /// <returns>the corresponding <see cref="InputGroupPC"/> to the given
    /// <see cref="InputButton"/> if it is mapped at the moment, otherwise a
    /// <see cref="NullInputGroupImpl"/></returns>
    public InputGroup GetControl(InputButton control)
    {
        // map keyboard menu cancel to evade button
        InputButton processedCtrl = control;
        // Keyboard menus reuse gameplay bindings, so MenuCancel is resolved through Evade and
        // MenuAccept through Jump. Rebinding those two also moves the menu keys.
        if (control == InputButton.MenuCancel)
            processedCtrl = InputButton.Evade;
        else if (control == InputButton.MenuAccept)
            processedCtrl = InputButton.Jump;
        // map keyboard menu accept to jump button

        int ctrl = (int) processedCtrl;
        if (mappings.ContainsKey(ctrl))
        {
            return mappings[ctrl];
        }
        else
        {
            // An unmapped button yields the shared empty group instead of null, so callers can
            // query it without a null check.
            return nullInputGroup;
        }
    }

    /// <summary>
    /// Initializes the keyboard device with the mappings stored in the virtual file.
    /// </summary>
    public void Initialize()
    {
		// Fallback order is custom file, then its backup, then the default file. Each failure is
		// only logged, so a broken default file leaves the device with no mappings at all.
		if (FileProvider.Instance.ExistsCustomFile(DataFile.Keyboard))
		{
			IWritableFile keyboardFile = FileProvider.Instance.GetCustomFile(DataFile.Keyboard);
			try
			{
				// LoadConfiguration adds to the existing mappings without clearing them, so a
				// parse that fails partway keeps the entries read before the bad line.
				LoadConfiguration(keyboardFile.Contents);
			}
			catch
			{
				Debug.LogError("Error loading custom keyboard configuration");
				if (keyboardFile.HasBackup)
				{
					try
					{
						LoadConfiguration(keyboardFile.Backup);
					}
					catch
					{
						Debug.LogError("Error loading backup. Loading defaults");
						try
						{
							LoadConfiguration(FileProvider.Instance.GetDefaultFile(DataFile.Keyboard).Contents);
						}
						catch
						{
							Debug.LogError("Error loading default configuration");
						}
					}
				}
				else
				{
					try
					{
						LoadConfiguration(FileProvider.Instance.GetDefaultFile(DataFile.Keyboard).Contents);
					}
					catch
					{
						Debug.LogError("Error loading default configuration");
					}
				}

			}
		}
		else
		{
			try
			{
				LoadConfiguration(FileProvider.Instance.GetDefaultFile(DataFile.Keyboard).Contents);
			}
			catch
			{
				Debug.LogError("Error loading default configuration");
			}
		}
        // The returned disposer is kept in a field so the subscription stays reachable; nothing
        // shown ever disposes it.
        cameraMovementDisposer = GameInput.SubscribeToCameraMouseChange(new AnonymousObserver<bool>(OnCameraMouseChanged));
        GameInput.HideMouseCursor();
    }

    private void OnCameraMouseChanged(bool newValue)
    {
        // The compare keeps repeated notifications of the same value from mapping or clearing the
        // camera axes twice.
        if (newValue != cameraMouse)
        {
            Debug.Log("Camera mapped to mouse: " + newValue);
            cameraMouse = newValue;
            if (cameraMouse)
                MapCameraToMouse();
            else
                UnmapCameraFromMouse();
        }
    }

    /// <summary>
    /// Updates the state of all mappings.
    /// </summary>
    public void Update()
    {
        // The flag is recomputed every frame and is true only if some group reported WasPressed in
        // this Update.
        wasAnyInputReceived = false;
        foreach (InputGroupPC group in mappings.Values)
        {
            group.Update();
            if (!wasAnyInputReceived && group.WasPressed)
            {
                wasAnyInputReceived = true;
            }
        }
        if (GameInput.IsMouseLockAllowed)
        {
            // Any mouse button click re-hides the cursor, but only while mouse lock is allowed.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) || Input.GetMouseButtonDown(3))
            {
                GameInput.HideMouseCursor();
            }
        }

    }


    /// <summary>
    /// Returns, whether any button was pressed.
    /// </summary>
    public bool WasAnyButtonPressed
    {
        get { return wasAnyInputReceived; }
    }

    public bool WasAnyInputReceived
    {
        get { return wasAnyInputReceived; }
    }


    /// <summary>
    /// Returns, whether the escape key was pressed.
    /// </summary>
    public bool WasInputEscapePressed
    {
        get { return Input.GetKeyDown(KeyCode.Escape); }
    }


    /// <summary>
    /// Clears all mapping of a particular <see cref="InputButton"/>.
    /// </summary>
    /// <param name="button">The button to clear the mappings for</param>
    public void ClearButton(InputButton button)
    {
        if (mappings.ContainsKey((int) button))
        {
            mappings.Remove((int) button);
        }
    }

    /// <summary>
    /// Clears a particular mapping of a <see cref="InputButton"/> regarding a
    /// specificic <see cref="PlatformControl"/>, e.g. KeyboardW. If there is no
    /// mapping for this button, nothing happens.
    /// </summary>
    /// <param name="button">The button to modify</param>
    /// <param name="platformControl">The physical/platform dependent control to consider
    /// </param>
    public void ClearControl(InputButton button, PlatformControl platformControl)
    {
        PlatformControlImpl control = (PlatformControlImpl) platformControl;
        if (mappings.ContainsKey((int) button))
        {
            InputGroupPC currentMapping = mappings[(int) button];
            switch (control.TypeOfControl)
            {
                case (PlatformControlImpl.ControlType.Key):
                {
                    // The primary key is checked before the alternative. If both hold the same
                    // key, only the primary one is cleared per call.
                    if (currentMapping.HasKey && currentMapping.KeyCode == control.Key)
                    {
                        currentMapping.ClearKey();
                    }
                    else if (currentMapping.HasAltKey && currentMapping.AltKeyCode == control.Key)
                    {
                        currentMapping.ClearAltKey();
                    }
                    break;
                }
                case (PlatformControlImpl.ControlType.Axis):
                {
                    if (currentMapping.HasAxis && currentMapping.AxisName == control.Axis)
                    {
                        currentMapping.ClearAxis();
                    }
                    break;
                }
                case (PlatformControlImpl.ControlType.Control):
                {
                    throw new InvalidOperationException(
                        "Cannot clear a gamepad control for the keyboard/mouse");
                }
                default:
                    throw new InvalidOperationException("Unknown platform dependent control type '"
                                                        + control.TypeOfControl + "'");
            }

        }
    }

    /// <summary>
    /// Sets a button to a particular <see cref="InControl.InputControl"/> or overrides
    /// an existing mapping.
    /// </summary>
    /// <param name="button">The button to register for the mapping</param>
    /// <param name="platformControl">The platform dependent control to map the button to
    /// </param>
    public void SetControl(InputButton button, PlatformControl platformControl)
    {
        PlatformControlImpl control = (PlatformControlImpl) platformControl;
        switch (control.TypeOfControl)
        {
            case (PlatformControlImpl.ControlType.Key):
            {
                SetControlKey(button, control.Key, control.Alternative);
                break;
            }
            case (PlatformControlImpl.ControlType.Axis):
            {
                // PlatformControlImpl stores "positive" while the mapping stores "inverted", so
                // the flag is negated here.
                SetControlAxis(button, control.Axis, !control.Positive, control.DeadZone);
                break;
            }
            case (PlatformControlImpl.ControlType.Control):
            {
                throw new InvalidOperationException("Cannot set a gamepad control for the keyboard/mouse");
            }
            default:
                throw new InvalidOperationException("Unknown platform dependent control type '"
                                                    + control.TypeOfControl + "'");
        }
    }


    /// <summary>
    /// Sets a button to an axis or overrides an existing mapping. Special method to
    /// avoid boxing/unboxing effects.
    /// </summary>
    /// <param name="control">The button to register for the mapping</param>
    /// <param name="axis">The axis (from the physical device) to map the button to. If
    /// axis equals <see cref="GameInput.MouseAxisWheel"/>, the deadZone is forced to
    /// <code>0.01f</code>.</param>
    /// <param name="inverted">Signals, whether the mapping is inverted</param>
    /// <param name="deadZone">The deadzone for the mapping</param>
    private void SetControlAxis(InputButton control, string axis, bool inverted = false, float deadZone = 0.1f)
    {
        int key = (int) control;
        if (!mappings.ContainsKey(key))
        {
            mappings.Add(key, new InputGroupPC());
        }

        // The mouse wheel always gets a dead zone of 0.01 whatever is passed in, so small wheel
        // deltas are not swallowed by the usual 0.1.
        if (axis == GameInput.MouseAxisWheel)
            mappings[key].SetAxis(axis, inverted, 0.01f);
        else
            mappings[key].SetAxis(axis, inverted, deadZone);
    }

    /// <summary>
    /// Sets a button to a keyboard button or overrides an existing mapping. Special
    /// method to avoid boxing / unboxing switch.
    /// </summary>
    /// <param name="control">The button to register for the mapping</param>
    /// <param name="key">The keyboard button to map the button to</param>
    /// <param name="alternative">Signals, whether this is an alternative mapping</param>
    private void SetControlKey(InputButton control, KeyCode key, bool alternative = false)
    {
        int ctrl = (int) control;
        if (!mappings.ContainsKey(ctrl))
        {
            mappings.Add(ctrl, new InputGroupPC());
        }

        if (alternative)
        {
            mappings[ctrl].SetAltKey(key);
        }
        else
        {
            // Setting a primary movement key also binds it as the alternative key of the matching
            // menu direction. A later primary change overwrites that alternative.
            mappings[ctrl].SetKey(key);

            // create ui navigation key mapping
            if (control == InputButton.Forward)
            {
                // The recursive call passes alternative: true, so it always ends in the SetAltKey
                // branch and cannot recurse further.
                SetControlKey(InputButton.MenuUp, key, alternative: true);
            }
            else if (control == InputButton.Backward)
            {
                SetControlKey(InputButton.MenuDown, key, alternative: true);
            }
            else if (control == InputButton.Left)
            {
                SetControlKey(InputButton.MenuLeft, key, alternative: true);
            }
            else if (control == InputButton.Right)
            {
                SetControlKey(InputButton.MenuRight, key, alternative: true);
            }
        }
    }

    /// <summary>
    /// Checks, whether a control is already used by a mapping. To do so, it takes an
    /// <see cref="PlatformControl"/>.
    /// </summary>
    /// <param name="platformControl">The platform dependent control to check</param>
    /// <returns>true, if no other mapping exists for this control, otherwise false
    /// </returns>
    public bool IsControlFree(PlatformControl platformControl)
    {
        PlatformControlImpl control = (PlatformControlImpl) platformControl;
        switch (control.TypeOfControl)
        {
            case (PlatformControlImpl.ControlType.Key):
            {
                return IsKeyFree(control.Key);
            }
            case (PlatformControlImpl.ControlType.Axis):
            {
                return IsAxisFree(control.Axis, control.Positive);
            }
            case (PlatformControlImpl.ControlType.Control):
            {
                throw new InvalidOperationException(
                    "Cannot check a gamepad control for the keyboard/mouse");
            }
            default:
                throw new InvalidOperationException("Unknown platform dependent control type '"
                                                    + control.TypeOfControl + "'");
        }
    }

    /// <summary>
    /// Checks, whether a particular key is already used by an existing mapping.
    /// </summary>
    /// <param name="key">The key to check</param>
    /// <returns>true, if the key is used by no mapping, otherwise false</returns>
    private bool IsKeyFree(KeyCode key)
    {
        foreach (InputGroupPC group in mappings.Values)
        {
            if (group.HasKey && group.KeyCode == key || group.HasAltKey && group.AltKeyCode == key)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks, whether a particular axis is already used by an existing mapping.
    /// </summary>
    /// <param name="axis">The axis to check</param>
    /// <param name="positive">Signals whether the axis should be checked for
    /// positive (unintverted) mappings</param>
    /// <returns>true, if the axis is used by no mapping, otherwise false</returns>
    private bool IsAxisFree(string axis, bool positive)
    {
        foreach (InputGroupPC group in mappings.Values)
        {
            // A mapping stored as not inverted occupies the positive direction. Each half of an
            // axis is free separately, e.g. "mouse y" inverted still leaves the positive half
            // free.
            if (group.HasAxis && group.AxisName == axis && group.AxisInverted != positive)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Resets the mapping to the initial configuration defined inside the default
    /// keyboard file.
    /// </summary>
    public void ResetConfiguration()
    {
        // Clearing first matters because LoadConfiguration only adds to or overwrites entries and
        // would otherwise keep buttons that the default file does not mention. It also clears the
        // mouse's camera axes, so they are put back while the camera follows the mouse.
        mappings.Clear();
        string text = FileProvider.Instance.GetDefaultFile(DataFile.Keyboard).Contents;
        LoadConfiguration(text);
        if (cameraMouse)
            MapCameraToMouse();
    }

    /// <summary>
    /// Saves the current mapping.
    /// </summary>
    public void SaveConfiguration()
    {
        StringBuilder sb = new StringBuilder();
        // The invariant culture keeps the dead zone written with a '.' decimal point, which
        // LoadConfiguration parses back under the same culture.
        using (new InvariantCulture())
        {
            foreach (KeyValuePair<int, InputGroupPC> mapping in mappings)
            {
                InputButton button = (InputButton) mapping.Key;
                InputGroupPC group = mapping.Value;

                if (group.HasAxis)
                {
                    // Each button can produce up to three lines, for example
                    // "Jump:key,Space,False". The order matches what LoadConfiguration reads back
                    // in.
                    sb.AppendLine(string.Format("{0}:axis,{1},{2},{3:0.00}", button, group.AxisName, group.AxisInverted,
                        group.AxisDeadZone));
                }
                if (group.HasKey)
                {
                    // The key is saved by name and read back with Enum.Parse on KeyCode, so a name
                    // must stay a valid KeyCode member.
                    sb.AppendLine(string.Format("{0}:key,{1},{2}", button, group.KeyName, false));
                }
                if (group.HasAltKey)
                {
                    sb.AppendLine(string.Format("{0}:key,{1},{2}", button, group.AltKeyName, true));
                }
            }
        }

        // Writing only touches the custom file; the default file is left as it is for
        // ResetConfiguration.
        FileProvider.Instance.GetCustomFile(DataFile.Keyboard).ModifyContents(sb.ToString());
    }


    private void LoadConfiguration(string text)
    {
        using (new InvariantCulture())
        {
            // Splitting on "\n" first still handles "\r\n" input, because String.Split tries the
            // separators in array order at each position. A "\r\n" line loses its "\r" only when
            // "\n" cannot match first, so a trailing '\r' can stay on values.
            string[] entries = text.Split(new string[] {"\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < entries.Length; i++)
            {
                string[] line = entries[i].Split(':');
                // A line with no ':' or with more than one is skipped with a warning; bad enum or
                // bool text instead throws and stops the whole load.
                if (line.Length != 2)
                {
                    Debug.LogWarning("Ignoring input entry '" + entries[i] + "'");
                    continue;
                }
                string buttonStr = line[0];
                string mappingStr = line[1];

                InputButton button = (InputButton) Enum.Parse(typeof (InputButton), buttonStr);

                string[] mappingLine = mappingStr.Split(',');
                // Mapping types other than "key" and "axis" are ignored silently.
                switch (mappingLine[0])
                {
                    case "key":
                    {
                        KeyCode key = (KeyCode) Enum.Parse(typeof (KeyCode), mappingLine[1]);
                        // no check for duplicate mappings. because this is wanted.
                        bool alternative = Boolean.Parse(mappingLine[2]);
                        SetControlKey(button, key, alternative);
                        break;
                    }
                    case "axis":
                    {
                        bool inverted = Boolean.Parse(mappingLine[2]);
                        float deadZone = float.Parse(mappingLine[3]);
                        SetControlAxis(button, mappingLine[1], inverted, deadZone);
                        break;
                    }
                }
            }
        }
    }

    private void MapCameraToMouse()
    {
        Debug.Log("Setting camera control to mouse");
        // Each mouse axis drives two buttons, one per direction, told apart by the inverted flag.
        SetControlAxis(InputButton.CameraUp, "mouse y", false, 0.1f);
        SetControlAxis(InputButton.CameraDown, "mouse y", true, 0.1f);
        SetControlAxis(InputButton.CameraRight, "mouse x", false, 0.1f);
        SetControlAxis(InputButton.CameraLeft, "mouse x", true, 0.1f);
    }

    private void UnmapCameraFromMouse()
    {
        // The indexer throws if a camera button has no mapping, so this relies on MapCameraToMouse
        // or the configuration having created all four entries.
        mappings[(int) InputButton.CameraUp].ClearAxis();
        mappings[(int) InputButton.CameraDown].ClearAxis();
        mappings[(int) InputButton.CameraRight].ClearAxis();
        mappings[(int) InputButton.CameraLeft].ClearAxis();
    }

    public HybridContent ReplaceButtonNames(string text)
    {
        string result = text;
        if (result.Contains("MOVE_DIRECTION"))
        {
            if (Translator.CurrentLanguageConfig.UseSpaceSeparator)
            {
                // Names[0] is taken without a length check, so each referenced button needs at
                // least one name. A button with no mapping comes back as the empty group, whose
                // names are not shown here.
                result = result.Replace("MOVE_DIRECTION", GetControl(InputButton.Forward).Names[0].Replace("Space", Translator.Translate("{Space}"))
                                    + ", " + GetControl(InputButton.Left).Names[0].Replace("Space", Translator.Translate("{Space}")) + ", "
                                    + GetControl(InputButton.Backward).Names[0].Replace("Space", Translator.Translate("{Space}")) + ", "
								    + GetControl(InputButton.Right).Names[0].Replace("Space", Translator.Translate("{Space}")) + " " + Translator.Translate("{Keys}"));
            }
            else
            {
                result = result.Replace("MOVE_DIRECTION", GetControl(InputButton.Forward).Names[0].Replace("Space", Translator.Translate("{Space}"))
                                   + "," + GetControl(InputButton.Left).Names[0].Replace("Space", Translator.Translate("{Space}")) + ","
                                  + GetControl(InputButton.Backward).Names[0].Replace("Space", Translator.Translate("{Space}")) + ","
								  + GetControl(InputButton.Right).Names[0].Replace("Space", Translator.Translate("{Space}")) + Translator.Translate("{Keys}"));
            }
        }
        if (result.Contains("MOVE_CAMERA"))
        {
            if (GameInput.CameraMouseMovement)
            {
                result = result.Replace("MOVE_CAMERA", Translator.Translate("{Mouse}"));
            }
            else if (Translator.CurrentLanguageConfig.UseSpaceSeparator)
            {
                result = result.Replace("MOVE_CAMERA",
                    GetControl(InputButton.CameraUp).Names[0].Replace("Space", Translator.Translate("{Space}")) + ", "
                    + GetControl(InputButton.CameraLeft).Names[0].Replace("Space", Translator.Translate("{Space}")) + ", "
                    + GetControl(InputButton.CameraDown).Names[0].Replace("Space", Translator.Translate("{Space}")) + ", "
                    + GetControl(InputButton.CameraRight).Names[0].Replace("Space", Translator.Translate("{Space}")));
            }
            else
            {
                result = result.Replace("MOVE_CAMERA",
                    GetControl(InputButton.CameraUp).Names[0].Replace("Space", Translator.Translate("{Space}")) + ","
                                      + GetControl(InputButton.CameraLeft).Names[0].Replace("Space", Translator.Translate("{Space}")) + ","
                                      + GetControl(InputButton.CameraDown).Names[0].Replace("Space", Translator.Translate("{Space}")) + ","
                                      + GetControl(InputButton.CameraRight).Names[0].Replace("Space", Translator.Translate("{Space}")));
            }
        }
        result = result.Replace("JUMP_BUTTON", GetControl(InputButton.Jump).Names[0].Replace("Space", Translator.Translate("{Space}")));
        result = result.Replace("EVADE_BUTTON", GetControl(InputButton.Evade).Names[0].Replace("Space", Translator.Translate("{Space}")));

        result = result.Replace("ATTACK_1", GetControl(InputButton.AttackSoft).Names[0].Replace("Space", Translator.Translate("{Space}")));
        result = result.Replace("ATTACK_2", GetControl(InputButton.AttackHard).Names[0].Replace("Space", Translator.Translate("{Space}")));

        if (result.Contains("RUN_BUTTON"))
        {
            if (GameInput.allowSpecialRunKey)
            {
                result = result.Replace("RUN_BUTTON", GetControl(InputButton.Run).Names[0].Replace("Space", Translator.Translate("{Space}")));
            }
            else if (Translator.CurrentLanguageConfig.UseSpaceSeparator)
            {
                // The placeholders inserted here are resolved by the LEFT_WEAPON and RIGHT_WEAPON
                // replacements further down, so those must stay after this block.
                result = result.Replace("RUN_BUTTON", "LEFT_WEAPON " + Translator.Translate("{And}") + " RIGHT_WEAPON");
            }
            else
            {
                result = result.Replace("RUN_BUTTON", "LEFT_WEAPON" + Translator.Translate("{And}") + "RIGHT_WEAPON");
            }
        }

	    result = result.Replace("LEFT_WEAPON", GetControl(InputButton.WeaponLeft).Names[0].Replace("Space", Translator.Translate("{Space}")));
	    result = result.Replace("RIGHT_WEAPON", GetControl(InputButton.WeaponRight).Names[0].Replace("Space", Translator.Translate("{Space}")));

	    if (GameInput.alternativeWeaponSelection)
	    {
		    result = result.Replace("CENTER_WEAPON", GetControl(InputButton.WeaponCentre).Names[0].Replace("Space", Translator.Translate("{Space}")));
	    }
	    else
	    {
		    // When alternative selection is off, the placeholder is removed rather than left as
		    // literal text.
		    result = result.Replace("CENTER_WEAPON", string.Empty);
	    }

	    result = result.Replace("START_BUTTON", GetControl(InputButton.MenuStart).Names[0].Replace("Space", Translator.Translate("{Space}")));
        result = result.Replace("SELECT_BUTTON", GetControl(InputButton.MenuBack).Names[0].Replace("Space", Translator.Translate("{Space}")));

	    result = result.Replace("CAMERA_ACTION", GetControl(InputButton.CameraAction).Names[0].Replace("Space", Translator.Translate("{Space}")));


        // Raw key names of the mouse buttons are localized last so that names brought in by any
        // earlier replacement are covered as well.
        result = result.Replace("Mouse0", Translator.Translate("{Mouse_Left}"));
        result = result.Replace("Mouse1", Translator.Translate("{Mouse_Right}"));

        HybridContent returnValue = new HybridContent();
        returnValue.Append(result);
        return returnValue;
    }
}
