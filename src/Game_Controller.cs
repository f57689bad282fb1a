/*
 * Holds game-wide static flags and settings. Start resets the control flags, loads camera settings
 * and publishes the inspector flocking mask through the static field.
 */
using UnityEngine;

public class Game_Controller : MonoBehaviour {
	public LayerMask flockingLayers;
	public static LayerMask _flockingLayers;
	public static bool isInCameraControl = true;
	public static float globalHUDAlpha = 0;
	public static float timeToTriggerDeath = 1f;
	public static bool isInControl = false;
	// Use this for initialization
	void Start () {
		isInCameraControl = true;
		isInControl = false;
		CameraController.LoadCameraSettings ();
		_flockingLayers = flockingLayers;
	}
}
