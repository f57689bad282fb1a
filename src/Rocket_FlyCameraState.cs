/*
 * Flight camera: it aims at a point above the player, shifted along the player's right and up axes
 * by flight input, and places itself distance units behind along the player's forward axis, using
 * the player's up as camera up. SetPosition reads camera_target, so it uses whatever SetTarget
 * last wrote.
 */
using UnityEngine;

public class Rocket_FlyCameraState : CameraState 
{
	#region Constructor
	public Rocket_FlyCameraState()
	{
		
	}
	#endregion
	#region Attributes
	private Vector3 previousPosition;
	
	public float distance = 4.0f;
	public float height = 1.0f;
	
	private float camera_InputThreshold = 0.05f;
	public float Xspeed = 1f;
	public float Yspeed = 1f;
	public float maxYAngle = 30f;
	public float maxXAngle = 30f;
	#endregion
	#region Methods
	void Start ()
	{
		// Falls back to the player's facing if no view direction has been set yet.
		if(currentVector == Vector3.zero)
		{
			currentVector = Level_Controller.player.transform.forward;
		}
	}
	
	public override void SetPosition()
	{
		// currentVector holds the unit forward direction, and it is scaled by distance once, so the offset
		// is distance: 4 units at distance 4.
		currentVector = Level_Controller.player.transform.forward;
		Vector3 wantedPosition = (-distance*currentVector)+camera_target;
		
		camera_position = wantedPosition;
	}
	
	public override void SetTarget()
	{
		Vector2 input = GameInput.GetFlightInput();
		// Input x moves the target to the player's right and input y moves it down, so the view
		// leans with the steering.
		camera_target = Level_Controller.player.transform.position + Level_Controller.player.transform.up*height+ Level_Controller.player.transform.right * input.x-Level_Controller.player.transform.up * input.y;	
	}
	public override void SetGravity()
	{
		// Normalised so the camera's up vector has unit length.
		camera_gravity = Level_Controller.player.transform.up;
		camera_gravity.Normalize();
	}
	#endregion
}
