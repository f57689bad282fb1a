/*
 * Tracks one keyboard device and a list of gamepad devices built from InControl's devices, and
 * serves as the single input device the rest of the game queries. Initialize defers setup until
 * InControl raises OnSetup. Setup then registers the keyboard and every existing device and
 * subscribes to attach, detach and active-device events, which keep the gamepad list and the
 * active gamepad current. Each Update refreshes all devices and switches between keyboard mode and
 * gamepad mode, depending on which of the two last received input. Queries and binding changes are
 * then routed to the keyboard or the active gamepad, and connect and disconnect events are
 * published through two subjects.
 */
using InControl;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PlatformIndependent.Input;
using SimpleRx.Subjects;
using SimpleRx;
using System;

public class InputHubPC : IVirtualInputDevice, InputHub
{
    /// <summary>
    /// Starts in keyboard mode. Only Update changes this flag, based on which device last received
    /// input.
    /// </summary>
    private bool isUsingKeyboard = true;

    private KeyboardInputDevice keyboardDevice;

    private GamepadInputDevice activeGamepad;
    private List<GamepadInputDevice> gamepadDevices = new List<GamepadInputDevice>();

    private NullInputGroupImpl nullInputGroup = new NullInputGroupImpl();

    private bool initialized = false;

    private Subject<IVirtualInputDevice> deviceConnectedSubject = new Subject<IVirtualInputDevice>();
    private Subject<IVirtualInputDevice> deviceDisconnectedSubject = new Subject<IVirtualInputDevice>();

    public string Name 
    {
        get { return !isUsingKeyboard ? (!GamepadAvailable ? string.Empty : ActiveGamepad.Name) : Keyboard.Name; }
    }

    public KeyboardInputDevice Keyboard
    {
        get 
        {
            // Lazily creates a keyboard if it is read before setup. InitializeInput later replaces
            // it with a new device.
            if (keyboardDevice == null)
            {
                keyboardDevice = KeyboardInputDevice.CreateDevice();
            }
            
            return keyboardDevice;
        }
    }

    public GamepadInputDevice ActiveGamepad
    {
        get { return activeGamepad; }
    }

    public string[] AvailableDevicesNames
    {
        get
        {
            var desc = new List<string>();
            desc.Add(Keyboard.Name);
            // Gamepads that share a name appear once, after the keyboard, which is always first.
            desc.AddRange(gamepadDevices.Select((d) => d.Name).Distinct().ToList());

            return desc.ToArray();
        }
    }

    public int AvailableDeviceModels
    {
        get
        {
            var devices = gamepadDevices.Select((d) => d.Name).Distinct();
            return 1 + devices.Count();
        }
    }

    public int AvailableDevices
    {
        get
        {
            // Counts every gamepad, including ones with the same name, plus one for the keyboard.
            return 1 + gamepadDevices.Count;
        }
    }

    public IVirtualInputDevice GetDevice(int idx)
    {
        // Wraps the index around the device count. Index 0 is the keyboard and i maps to
        // gamepadDevices[i - 1]. Example with two gamepads: the count is 3, so idx 4 gives 1, the
        // first gamepad.
        var i = idx % AvailableDevices;
        if (i == 0)
        {
            return Keyboard;
        }
        else
        {
            return gamepadDevices[i - 1];
        }
    }

    public void Initialize()
    {
        if(initialized)
            return;

        // Setup runs when InControl raises OnSetup. The initialized flag in InitializeInput makes
        // any repeat invocation a no-op.
        InControl.InputManager.OnSetup += InitializeInput;
    }

    void InitializeInput() 
    {
        if(initialized)
            return;

        initialized = true;

        keyboardDevice = KeyboardInputDevice.CreateDevice();

        // The keyboard is published before any gamepad.
        deviceConnectedSubject.OnNext(keyboardDevice);

        gamepadDevices = new List<GamepadInputDevice>();
        // Devices present at setup are registered before the attach event is subscribed. The first
        // of them becomes the active gamepad.
        foreach(var device in InputManager.Devices)
        {
            OnControllerConnected(device);
        }

        InputManager.OnDeviceAttached += OnControllerConnected;
        InputManager.OnDeviceDetached += OnControllerDisconnected;
        InputManager.OnActiveDeviceChanged += OnActiveControllerChanged;
    }

    public void Reset()
    {
    } 

    public void Release()
    {
        InControl.InputManager.OnSetup -= InitializeInput;
        InputManager.OnDeviceAttached -= OnControllerConnected;
        InputManager.OnDeviceDetached -= OnControllerDisconnected;
        InputManager.OnActiveDeviceChanged -= OnActiveControllerChanged;
    }

    public void Update()
    {
        Keyboard.Update();
        foreach(var gamepad in gamepadDevices)
        {
            gamepad.Update();
        }

        // Only the active gamepad can pull the hub into gamepad mode, and any keyboard input pulls
        // it back. Input on other gamepads does not switch modes.
        if (isUsingKeyboard)
        {
            if (GamepadAvailable && ActiveGamepad.WasAnyInputReceived)
            {
                isUsingKeyboard = false;
            }
        }
        else if (Keyboard.WasAnyInputReceived)
        {
            isUsingKeyboard = true;
        }
    }

    public bool WasInputEscapePressed
    {
        get
        {
            // && binds tighter than ||, so the gamepad is only checked when one is active.
            return Keyboard.WasInputEscapePressed || GamepadAvailable && ActiveGamepad.WasInputEscapePressed;
        }
    }

    public bool GamepadAvailable
    {
        get
        {
            return activeGamepad != null;
        }
    }

    private void OnControllerConnected(InputDevice device)
    {
        Debug.Log(string.Format("Detected device: {0} ({1} and {2})", device.Name, device.IsSupportedOnThisPlatform ? "Supported" : "Unsupported", device.IsKnown ? "Known" : "Unknown"));

        // Every attached InControl device is wrapped as a gamepad. It becomes active only if no
        // gamepad is active yet.
        var gamepad = GamepadInputDevice.CreateDevice(device);
        gamepadDevices.Add(gamepad);

        if(!GamepadAvailable)
        {
            activeGamepad = gamepad;
        }

        deviceConnectedSubject.OnNext(gamepad);
    }

    private void OnControllerDisconnected(InputDevice device)
    {
        Debug.Log(string.Format("Device disconnected: {0}", device.Name));

        GamepadInputDevice gamepadDevice = null;
        // Matches by the underlying InControl device. A device with no wrapper is ignored and
        // publishes nothing.
        foreach (var gamepad in gamepadDevices)
        {
            if (device == gamepad.Device)
            {
                gamepadDevice = gamepad;
                break;
            }
        }

        if (gamepadDevice != null)
        {
            Debug.Log("Unregistering device");
            gamepadDevices.Remove(gamepadDevice);

            // After the active gamepad is removed, none is active until an active-device event or
            // a shift selects one.
            if (activeGamepad == gamepadDevice)
            {
                activeGamepad = null;
            }

            deviceDisconnectedSubject.OnNext(gamepadDevice);
        }
    }

    private void OnActiveControllerChanged(InputDevice device)
    {
        if (device == null)
        {
            Debug.Log("Unsetting active controller");
            activeGamepad = null;
            return;
        }

        // If no wrapper matches the new device, the active gamepad stays as it was.
        foreach (var gamepad in gamepadDevices)
        {
            if (gamepad.Device == device)
            {
                Debug.Log("Setting active controller to '" + gamepad.Name + "'");
                activeGamepad = gamepad;
                break;
            }
        }
    }

    public void ShiftActiveDeviceRight()
    {
        // With no active gamepad IndexOf gives -1, so shifting right picks index 0; with no
        // gamepads at all nothing changes.
        if (gamepadDevices.Count == 0)
        {
            return;
        }
        int i = gamepadDevices.IndexOf(activeGamepad);

        i++;
        if (i >= gamepadDevices.Count)
        {
            i = 0;
        }
        activeGamepad = gamepadDevices[i];
    }

    public void ShiftActiveDeviceLeft()
    {
        if (gamepadDevices.Count == 0)
        {
            return;
        }
        // With no active gamepad, IndexOf gives -1 and the decrement gives -2, which wraps to the
        // last gamepad.
        int i = gamepadDevices.IndexOf(activeGamepad);

        i--;
        if (i < 0)
        {
            i = gamepadDevices.Count - 1;
        }
        activeGamepad = gamepadDevices[i];
    }

    public InputGroup GetControl(InputButton control)
    {
        // In keyboard mode the keyboard answers. In gamepad mode with no active gamepad, the
        // shared null group is returned, so callers never receive null.
        if (isUsingKeyboard)
        {
            return Keyboard.GetControl(control);
        }

        if (GamepadAvailable)
        {
            return ActiveGamepad.GetControl(control);
        }

        return nullInputGroup;
    }

    public void SaveConfiguration()
    {
        Keyboard.SaveConfiguration();
        foreach (var gamepad in gamepadDevices)
        {
            gamepad.SaveConfiguration();
        }
    }

    public void ResetConfiguration()
    {
        Keyboard.ResetConfiguration();
        foreach(var gamepad in gamepadDevices)
        {
            gamepad.ResetConfiguration();
        }
    }

    public bool WasAnyButtonPressed
    {
        get 
        {
            // Only the device in use is asked, unlike WasAnyInputReceived, which also checks the
            // active gamepad while in keyboard mode.
            if(GamepadAvailable && !isUsingKeyboard)
            {
                return ActiveGamepad.WasAnyButtonPressed;
            }
            else
            {
                return Keyboard.WasAnyButtonPressed;
            }
        }
    }

    public bool WasAnyInputReceived
    {
        get { return Keyboard.WasAnyInputReceived || (GamepadAvailable && ActiveGamepad.WasAnyInputReceived); }
    }

    public void ClearButton(InputButton button)
    {
        // In gamepad mode with no active gamepad, nothing is cleared.
        if(isUsingKeyboard)
        {
            Keyboard.ClearButton(button);
        }
        else if(GamepadAvailable)
        {
            ActiveGamepad.ClearButton(button);
        }
    }

    public void ClearControl(InputButton button, PlatformControl platformControl)
    {
        // Routed by the kind of control rather than by the current mode: anything other than
        // ControlType.Control goes to the keyboard. The cast requires a PlatformControlImpl and
        // throws for any other PlatformControl.
        if (((PlatformControlImpl)platformControl).TypeOfControl != PlatformControlImpl.ControlType.Control)
        {
            Keyboard.ClearControl(button, platformControl);
        }
        else if (GamepadAvailable)
        {
            ActiveGamepad.ClearControl(button, platformControl);
        }
    }

    public void SetControl(InputButton button, PlatformControl platformControl)
    {
        if (((PlatformControlImpl)platformControl).TypeOfControl != PlatformControlImpl.ControlType.Control)
        {
            Keyboard.SetControl(button, platformControl);
        }
        else if (GamepadAvailable)
        {
            ActiveGamepad.SetControl(button, platformControl);
        }
    }

    public bool IsControlFree(PlatformControl platformControl)
    {
        if (((PlatformControlImpl)platformControl).TypeOfControl != PlatformControlImpl.ControlType.Control)
        {
            return Keyboard.IsControlFree(platformControl);
        }
        else
        {
            // With no active gamepad, every gamepad control is reported free.
            return !GamepadAvailable || ActiveGamepad.IsControlFree(platformControl);
        }
    }

    public HybridContent ReplaceButtonNames(string text)
    {
        if(isUsingKeyboard || !GamepadAvailable)
        {
            return Keyboard.ReplaceButtonNames(text);
        }
        else
        {
            // With no active gamepad, the keyboard names are used above.
            return ActiveGamepad.ReplaceButtonNames(text);
        }
    }

    public IDisposable SubscribeToDeviceConnected(Action<IVirtualInputDevice> action)
    {
        // Wraps the callback in an observer, so it runs for every device later published by
        // InitializeInput or OnControllerConnected.
        return deviceConnectedSubject.Subscribe(new AnonymousObserver<IVirtualInputDevice>(action));
    }

    public IDisposable SubscribeToDeviceDisconnected(Action<IVirtualInputDevice> action)
    {
        return deviceDisconnectedSubject.Subscribe(new AnonymousObserver<IVirtualInputDevice>(action));
    }
}
