/*
 * Drives the gamepad rebinding screen: it holds one InputConfigField per action and points all of
 * them at the device selected by index in the input hub. On enable it shows or hides the optional
 * single-key-run and centre-weapon rows, rewires controller navigation around them, names the
 * device, subscribes to disconnections and refreshes every row. Next and previous controller
 * selection, reset and a lost device all change or reload the device and then call RefreshFields
 * again. The subscription is released on disable.
 */
using System;
using PlatformIndependent.Input;
using UnityEngine;
using Multiplatform;

public class InputConfiguration : MonoBehaviour
{
	#region editor
	// Controls
	[SerializeField] private InputConfigField MovementUp;
	[SerializeField] private InputConfigField MovementDown;
	[SerializeField] private InputConfigField MovementLeft;
	[SerializeField] private InputConfigField MovementRight;
	[SerializeField] private InputConfigField CameraUp;
	[SerializeField] private InputConfigField CameraDown;
	[SerializeField] private InputConfigField CameraLeft;
	[SerializeField] private InputConfigField CameraRight;
	[SerializeField] private InputConfigField LightAttack;
	[SerializeField] private InputConfigField HardAttack;
	[SerializeField] private InputConfigField Jump;
	[SerializeField] private InputConfigField Evade;
	[SerializeField] private InputConfigField CameraAction;
	[SerializeField] private InputConfigField SingleKeyRun;
	[SerializeField] private InputConfigField StartMenu;
	[SerializeField] private InputConfigField UpgradeMenu;
	[SerializeField] private InputConfigField LeftWeapon;
	[SerializeField] private InputConfigField CentreWeapon;
	[SerializeField] private InputConfigField RightWeapon;
	[SerializeField] private UIButtonKeys ResetButton;
	[SerializeField] private GameObject gamepadSelection;
	[SerializeField] private UILabel gamepadNameLabel;
	[SerializeField] private UIButtonKeys gamepadSelectLeft;
	[SerializeField] private UIButtonKeys gamepadSelectRight;
	private LabelTranslator gamepadNameTranslator;

	private LabelTranslator GamepadNameTranslator
	{
		get
		{
			if(!gamepadNameTranslator)
			{
				gamepadNameTranslator = gamepadNameLabel.gameObject.AddComponent<LabelTranslator>();
			}
			return gamepadNameTranslator;
		}
	}
	#endregion
		
	/// <summary>
	/// Index into the hub's devices; Device looks the device up again on each read rather than
	/// caching it.
	/// </summary>
	private int currentDevice;
	private IVirtualInputDevice Device
	{
		get{
			return GameInput.InputCapture.Hub.GetDevice(currentDevice);
		}
	}

	private IDisposable deviceDisconnectedUnsubscriber;
	// Use this for initialization
	void OnEnable()
	{
		// Wire chain for left button
		var jump = HardAttack.GetComponentInChildren<UIButtonKeys>();
		var left = LeftWeapon.GetComponentInChildren<UIButtonKeys>();
		var right = RightWeapon.GetComponentInChildren<UIButtonKeys>();
		var action = CameraAction.GetComponentInChildren<UIButtonKeys>();

		UIButtonKeys centre = null;
		if(GameInput.alternativeWeaponSelection)
		{
			CentreWeapon.gameObject.SetActive(true);
			centre = CentreWeapon.GetComponentInChildren<UIButtonKeys>();
		}
		else
		{
			CentreWeapon.gameObject.SetActive(false);
			centre = null;
		}

		UIButtonKeys singleRun = null;
		if(GameInput.allowSpecialRunKey) 
		{
			SingleKeyRun.gameObject.SetActive(true);
			singleRun = SingleKeyRun.GetComponentInChildren<UIButtonKeys>();
		}
		else
		{
			SingleKeyRun.gameObject.SetActive(false);
			singleRun = null;
		}

		// Links navigation around the optional rows so that none points at a hidden button. With
		// both rows off, action left and left up go to jump, jump down goes to left, action down
		// to right and right up to action. With both on, action left and jump down go to
		// singleRun, action down and singleRun down go to centre, centre up goes to singleRun, and
		// left and right up go to centre.
		action.selectOnLeft = singleRun == null? jump : singleRun;
		jump.selectOnDown = singleRun == null? (centre == null? left : centre) : singleRun;
		action.selectOnDown = centre == null? right : centre;
		left.selectOnUp = centre == null? (singleRun == null? jump : singleRun) : centre;
		right.selectOnUp = centre == null? action : centre;
		if(centre != null) 
		{
			centre.selectOnUp = singleRun == null? action : singleRun;
		}

		if(singleRun != null)
		{
			singleRun.selectOnDown = centre == null? left : centre;
		}

		GamepadNameTranslator.Text = Device.Name;
		// The returned handle is kept so that OnDisable can end the subscription.
		deviceDisconnectedUnsubscriber = GameInput.InputCapture.Hub.SubscribeToDeviceDisconnected(OnDeviceDisconnected);

		RefreshFields();
	}

	void OnDisable()
	{
		if(this.deviceDisconnectedUnsubscriber != null)
		{
			this.deviceDisconnectedUnsubscriber.Dispose();
		}
	}

	private void OnDeviceDisconnected(IVirtualInputDevice device)
	{
		// When we have no controllers we close this menu
		if(GameInput.InputCapture.Hub.AvailableDevices == 0)
		{
			var menu = GetComponent<Menu>();
			menu.Hide();
		}

		// A device with the same name may already be back in the list; only when none matches does
		// the selection step back to the previous controller.
		bool isPresent = false;
		var available = GameInput.InputCapture.Hub.AvailableDevicesNames;
		for(int i = 0; i < available.Length; i++) // Is the previous one already reconnected
		{
			if(available[i] == device.Name)
			{
				isPresent = true;
				break;
			}
		}

		if(!isPresent)
		{
			SelectPrevController();
		}
	}

	public void RefreshFields()
	{
		var device = this.Device;
		MovementUp.Refresh(device);
		MovementDown.Refresh(device);
		MovementLeft.Refresh(device);
		MovementRight.Refresh(device);
		CameraUp.Refresh(device);
		CameraDown.Refresh(device);
		CameraLeft.Refresh(device);
		CameraRight.Refresh(device);
		LightAttack.Refresh(device);
		HardAttack.Refresh(device);
		// Optional rows are refreshed only while their setting is on, matching the rows that
		// OnEnable hides.
		if(GameInput.allowSpecialRunKey) SingleKeyRun.Refresh(device);
		Jump.Refresh(device);
		Evade.Refresh(device);
		CameraAction.Refresh(device);
		StartMenu.Refresh(device);
		UpgradeMenu.Refresh(device);
		LeftWeapon.Refresh(device);
		if(GameInput.alternativeWeaponSelection) CentreWeapon.Refresh(device);
		RightWeapon.Refresh(device);
	}

	public void SaveInput()
	{
		GameInput.InputCapture.Hub.SaveConfiguration();
	}

	/// <summary>
	/// Resets the selected device's bindings, then reloads every row so the labels show the
	/// restored names.
	/// </summary>
	public void Reset()
	{
		Device.ResetConfiguration();
		RefreshFields();
	}

	public void SelectNextController()
	{
		currentDevice++;
		var capture = GameInput.InputCapture;
		// Wraps at the hub's device model count: with 3 models, index 2 goes to 0.
		if(currentDevice >= capture.Hub.AvailableDeviceModels)
		{
			currentDevice = 0;
		}
		gamepadNameLabel.text = Device.Name;
		RefreshFields();
	}

	public void SelectPrevController()
	{
		currentDevice--;
		var capture = GameInput.InputCapture;
		if(currentDevice < 0)
		{
			// Wraps the other way: with 3 models, index 0 goes to 2.
			currentDevice = capture.Hub.AvailableDeviceModels - 1;
		}
		gamepadNameLabel.text = Device.Name;
		RefreshFields();
	}
}
