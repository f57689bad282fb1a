/*
 * Backs the input options screen. Each public handler plays the selection sound, changes one
 * setting on GameInput, saves the input settings and then refreshes the UI controls from
 * GameInput. Boolean settings are negated, the four inversion values are multiplied by -1, and
 * camera sensitivity steps by a quarter with wrap-around. RefreshControls also runs on enable, so
 * the toggles and slider match the stored values when the screen opens, and ConfigureGamepad opens
 * the gamepad rebinding menu.
 */
using UnityEngine;
using PlatformIndependent.Input;
using Audio;
using Multiplatform;

public class InputSettings : MonoBehaviour
{
	#region editor
	[SerializeField] private UIToggle singleKeyRunToggle;
	[SerializeField] private UIToggle weaponStyleToggle;
	[SerializeField] private UIToggle mouseCameraToggle;
	[SerializeField] private UIToggle invertCameraXToggle;
	[SerializeField] private UIToggle invertCameraYToggle;
	[SerializeField] private UIToggle invertFlightXToggle;
	[SerializeField] private UIToggle invertFlighYToggle;
	[SerializeField] private UIToggle cameraControlsFirstPersonToggle;
	[SerializeField] private UIToggle cameraShakeToggle;
	[SerializeField] private UISlider cameraSensitivitySlider;
	[SerializeField] private UIButtonKeys gamepadButton;
	[SerializeField] private UIButtonKeys singleKeyRunButton;
	[SerializeField] private UIButtonKeys weaponStyleButton;
	public InputConfiguration inputConfiguration;
	#endregion

	public void ToggleSingleKeyRun()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.allowSpecialRunKey = !GameInput.allowSpecialRunKey;
		GameInput.SaveInput();

		RefreshControls();
	}

	public void ToggleWeaponChangeStyle()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.alternativeWeaponSelection = !GameInput.alternativeWeaponSelection;
		GameInput.SaveInput();

		RefreshControls();
	}

	public void ToggleMouseCamera()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.CameraMouseMovement = !GameInput.CameraMouseMovement;
		GameInput.SaveInput();

		RefreshControls();
	}

	public void ToggleCameraX()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		// Flips the sign of the inversion factor; RefreshControls shows the toggle as on while the
		// factor is positive.
		GameInput.invertedX *= -1;
		GameInput.SaveInput();

		RefreshControls();
	}

	public void ToggleCameraY()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.invertedY *= -1;
		GameInput.SaveInput();
		RefreshControls();
	}

	public void ToggleFlightX()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.invertedXFly *= -1;
		GameInput.SaveInput();
		RefreshControls();
	}

	public void ToggleFlightY()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.invertedYFly *= -1;
		GameInput.SaveInput();
		RefreshControls();
	}

	public void ToggleCameraControlsFirstPerson()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.cameraControlsFirstPerson = !GameInput.cameraControlsFirstPerson;
		GameInput.SaveInput();
		RefreshControls();
	}

	public void ToggleCameraShake()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.cameraShakeActive = !GameInput.cameraShakeActive;
		GameInput.SaveInput();
		RefreshControls();
	}

	public void IncreaseCameraSensitivity()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		// Cycles 0, 0.25, 0.5, 0.75, 1 and back: at 1.0 the sum is 1.25, which is above 1, so it
		// restarts at 0. Quarter steps are exact in binary floating point, so the values land on
		// these steps exactly.
		GameInput.cameraSensitivity = GameInput.cameraSensitivity + 0.25f;
		if(GameInput.cameraSensitivity > 1.0f) GameInput.cameraSensitivity = 0.0f;
		GameInput.SaveInput();
		RefreshControls();
	}

	public void DecreaseCameraSensitivity()
	{
		MainAudioController.PlaySound (SoundType.ChangeSelection);
		GameInput.cameraSensitivity = GameInput.cameraSensitivity - 0.25f;
		// Cycles downward: from 0 the result is -0.25, so it wraps to 1.
		if(GameInput.cameraSensitivity < 0.0f) GameInput.cameraSensitivity = 1.0f;
		GameInput.SaveInput();
		RefreshControls();
	}

	// Use this for initialization
	void OnEnable()
	{
		RefreshControls();
	}

	/// <summary>
	/// Copies GameInput into the widgets; each unassigned widget is skipped, so a screen may leave
	/// out any of them.
	/// </summary>
	private void RefreshControls()
	{
		if(singleKeyRunToggle != null) singleKeyRunToggle.value = GameInput.allowSpecialRunKey;
		if(weaponStyleToggle != null) weaponStyleToggle.value = GameInput.alternativeWeaponSelection;
		if(mouseCameraToggle != null) mouseCameraToggle.value = GameInput.CameraMouseMovement;
		if(invertCameraXToggle != null) invertCameraXToggle.value = GameInput.invertedX > 0.0f;
		if(invertCameraYToggle != null) invertCameraYToggle.value = GameInput.invertedY > 0.0f;
		if(invertFlightXToggle != null) invertFlightXToggle.value = GameInput.invertedXFly > 0.0f;
		if(invertFlighYToggle != null) invertFlighYToggle.value = GameInput.invertedYFly > 0.0f;
		if(cameraControlsFirstPersonToggle != null) cameraControlsFirstPersonToggle.value = GameInput.cameraControlsFirstPerson;
		if(cameraShakeToggle != null) cameraShakeToggle.value = GameInput.cameraShakeActive;
		if(cameraSensitivitySlider != null) cameraSensitivitySlider.value = GameInput.cameraSensitivity;
	}

	// This button is represented as a list item -> it should be selectable when operating through a controller
	public void ConfigureGamepad()
	{
		// The Menu is taken from the InputConfiguration object, so activating it can enable
		// InputConfiguration, whose OnEnable wires navigation and loads the device bindings before
		// the menu shows.
		var menu = inputConfiguration.GetComponent<Menu>();
		menu.gameObject.SetActive(true);
		menu.Show();
	}
}
