/*
 * Waits for the player to press a control while this menu is current, then binds it to gameButton
 * on the device, saves the configuration, refreshes the field and hides. Escape closes it without
 * binding. On a gamepad it tracks which controls are held and takes the first one pushed past 0.8,
 * with the sign giving the direction. On keyboard and mouse, OnGUI records the last key or mouse
 * button, and Update also accepts a scroll of the mouse wheel past 0.1 either way.
 */
using System;
using System.Collections.Generic;

using InControl;
using PlatformIndependent.Input;
using Object = UnityEngine.Object;
using UnityEngine;


public class InputEntryMenuImpl : InputEntryMenu
{
    private bool IsGamepad { get { return device is GamepadInputDevice; } }
    
    /// <summary>
    /// Both pieces of state are reset each time the menu opens, so a key or button from before does
    /// not bind at once.
    /// </summary>
    private void OnEnable()
    {
        mostRecentlyPressedKeycode = KeyCode.None;

        pressedButtons = new List<InputControl>();
    }


    private void Update()
    {
        if (CurrentMenu)
        {
            if (device.WasInputEscapePressed)
            {
                Hide();
                return;
            }

            PlatformControlImpl? pressedControl = CatchControl();
            if (pressedControl != null)
            {
                device.SetControl(gameButton, pressedControl.Value);
                device.SaveConfiguration();
                field.Refresh(device);
                Hide();
            }
        }
    }

    private PlatformControlImpl? CatchControl()
    {
        if (IsGamepad)
            return CatchGamepadControl();

        return CatchKeyboardOrMouseControl();
    }

    private PlatformControlImpl? CatchGamepadControl()
    {
        UpdatePressedButtons();
        // Held controls are checked every frame, so a trigger pressed lightly and then pushed past
        // 0.8 is still caught. The first qualifying control in list order wins.
        foreach (InputControl control in pressedButtons)
        {
            if (Mathf.Abs(control.Value) > 0.8f)
            {
                return new PlatformControlImpl(control, control.Value > 0, false);
            }
        }

        return null;
    }

    /// <summary>
    /// Controls join the list on press and leave on release, so the list holds what is currently
    /// down.
    /// </summary>
    private void UpdatePressedButtons()
    {
        foreach (InputControl control in ((GamepadInputDevice)device).Device.Controls)
        {
            if (control == null)
                continue;

            if (control.WasPressed)
            {
                pressedButtons.Add(control);
            }
            else if (control.WasReleased && pressedButtons.Contains(control))
            {
                pressedButtons.Remove(control);
            }
        }
    }

    private PlatformControlImpl? CatchKeyboardOrMouseControl()
    {
        // A recorded key or mouse button takes priority over the wheel.
        if (mostRecentlyPressedKeycode != KeyCode.None)
            return new PlatformControlImpl(mostRecentlyPressedKeycode, false);

        float wheelDelta = Input.GetAxis(GameInput.MouseAxisWheel);
        if (wheelDelta > 0.1f)
            return new PlatformControlImpl(GameInput.MouseAxisWheel, /*is positive*/true, false);
        if (wheelDelta < -0.1f)
            return new PlatformControlImpl(GameInput.MouseAxisWheel, /*is positive*/false, false);

        return (PlatformControlImpl?)null;
    }

    
    /// <summary>
    /// Mouse buttons map to Mouse0 to Mouse6. Anything else maps to None, which
    /// CatchKeyboardOrMouseControl treats as no input.
    /// </summary>
    private void OnGUI()
    {
        Event e = Event.current;
        if (e.isMouse && Input.anyKeyDown && Input.GetMouseButtonDown(e.button))
        {
            mostRecentlyPressedKeycode = TransformMouseButtonToKey(e.button);
        }
        else if (e.isKey && Input.anyKeyDown && e.keyCode != KeyCode.None)
        {
            mostRecentlyPressedKeycode = e.keyCode;
        }
    }

    private KeyCode TransformMouseButtonToKey(int button)
    {
        switch (button)
        {
            case 0:
                return KeyCode.Mouse0;
            case 1:
                return KeyCode.Mouse1;
            case 2:
                return KeyCode.Mouse2;
            case 3:
                return KeyCode.Mouse3;
            case 4:
                return KeyCode.Mouse4;
            case 5:
                return KeyCode.Mouse5;
            case 6:
                return KeyCode.Mouse6;
        }
        Debug.LogWarning("Unknown mouse button '" + button + "'");
        return KeyCode.None;
    }

    private List<InputControl> pressedButtons;
    private KeyCode mostRecentlyPressedKeycode;
}
