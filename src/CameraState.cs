/*
 * Abstract camera behaviour whose subclasses override the empty hooks for position, target,
 * gravity and state setup or teardown. UpdateInput turns the camera action button into tap, hold
 * and hold-release calls. Press timing uses real time, and isPressed is static, so it is shared by
 * every state.
 */
using UnityEngine;

public abstract class CameraState : MonoBehaviour {
	[SerializeField] private bool specialState;
	
	public bool IsSpecialState {
		get { return specialState; }
	}
	public Vector3 camera_position;
	public Vector3 camera_target;
	public Vector3 camera_gravity;
	public float current_Time;

	public static Vector3 currentVector;
	public static float currentDistance;
	public bool advancedEnvironmentCompensation;
	
	public bool checkCollision = true;
	public float interpolator = 0.1f;
	public float cameraRotationSpeed = 30f;

	public static bool isPressed;

	virtual public void Initialize()
	{
	}
	virtual public void SetPosition()
	{
	}
	virtual public void SetTarget()
	{
	}
	virtual public void SetGravity()
	{
	}
	
	virtual public void EndState()
	{
	}
	
	virtual public void UpdateInput () {
		if(TimeWrapper.Paused){
			return;
		}
		if(GameInput.WasPressed(InputButton.CameraAction)){
			isPressed = true;
			pressedTime = 0f;
		} else if (GameInput.IsPressed (InputButton.CameraAction)) {
			// Adds the real seconds since the previous call; once past 0.2 s, DoCameraHold runs on
			// every call while held.
			pressedTime += Time.realtimeSinceStartup - previousTime;
			if(pressedTime>taptime){
				DoCameraHold();
			}
		} else if(isPressed){
			// On release, 0.15 s held counts as a tap and 0.3 s as a hold release.
			if(pressedTime<taptime){
				DoCameraTap();
			}else{
				DoCameraHoldRelease();
			}
			isPressed =false;
			pressedTime = 0f;
		}
		previousTime = Time.realtimeSinceStartup;
	}
	virtual public void DoCameraTap(){
	}
	virtual public void DoCameraHold(){
	}
	virtual public void DoCameraHoldRelease(){
		
	}
	float pressedTime;
	/// <summary>
	/// Seconds separating a tap from a hold.
	/// </summary>
	private float taptime = 0.2f;
	float previousTime;
}
