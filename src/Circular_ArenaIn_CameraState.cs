/*
 * A camera state that swings the game camera half a circle around the player over time seconds,
 * then puts the camera back where it was. Initialize saves the camera pose and places the camera
 * distance units from the player, toward this object. It stores that offset in vector. SetPosition
 * turns the offset about world up, and EndState restores the saved position and rotation.
 */
using System;
using UnityEngine;

public class Circular_ArenaIn_CameraState : CameraState
{
	public float height = 2f, distance = 5f, time = 3;
	Vector3 vector;

	Vector3 oldPos;
	Quaternion oldRot;

	public override void Initialize ()
	{
		oldPos = CameraController.GameCamera.transform.position;
		oldRot = CameraController.GameCamera.transform.rotation;

		Vector3 direction = (transform.position - Level_Controller.player.transform.position);
		direction.Normalize ();
		direction *= distance;

		CameraController.GameCamera.transform.position = Level_Controller.player.transform.position + direction;
		
		CameraController.GameCamera.transform.rotation = Quaternion.LookRotation (Level_Controller.player.transform.position + Level_Controller.player.transform.up * height - transform.position, Level_Controller.player.gravityVector);

		vector = direction;

	}

	public override void SetPosition ()
	{

		// The turn is 180 * current_Time / time degrees. For example, time = 3 and current_Time =
		// 1.5 give 90 degrees. The height is added along world up, not the player's up.
		camera_position = Level_Controller.player.transform.position + Quaternion.AngleAxis (180 * (current_Time / time), Vector3.up) * vector + Vector3.up * height;

	}

	public override void SetTarget ()
	{

		camera_target = Level_Controller.player.transform.position + Level_Controller.player.transform.up * height;

	}

	public override void SetGravity ()
	{
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize ();
	}

	public override void EndState ()
	{
		CameraController.GameCamera.transform.position = oldPos;
		CameraController.GameCamera.transform.rotation = oldRot;
	}
}
