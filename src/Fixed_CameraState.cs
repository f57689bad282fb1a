/*
 * A camera state that sits straight behind the player and turns with the player's facing.
 * SetTarget aims at a point height units along the player's up. SetPosition places the camera
 * distance units back from the latest camera_target, along the player's forward.
 */
using System;
using UnityEngine;

public class Fixed_CameraState : CameraState
{
	Vector3 previousPosition;
	float camera_InputThreshold = 0.05f;

	public float distance = 4f, height = 1f;
	public float Xspeed = 1f, Yspeed = 1f;
	public float maxYAngle = 30f, maxXAngle = 30f;
	
	void Start ()
	{
		// SetPosition overwrites currentVector every frame, so this seed only matters before the
		// first SetPosition.
		if (currentVector == Vector3.zero)
		{
			currentVector = Level_Controller.player.transform.forward;
		}
	}

	public override void SetPosition ()
		                     {

		currentVector = Level_Controller.player.transform.forward;

		
		// currentVector is a unit direction, so the offset is scaled once by distance: 4 gives
		// 4 units back.
		Vector3 direction = currentVector * -distance + camera_target;
		
		camera_position = direction;

	}

	public override void SetTarget ()
	{
		camera_target = Level_Controller.player.transform.position + Level_Controller.player.transform.up * height;
	}

	public override void SetGravity ()
	{
		camera_gravity = Level_Controller.player.model.up;
		camera_gravity.Normalize ();
	}
}
