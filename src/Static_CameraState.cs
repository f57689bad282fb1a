/*
 * A camera state that holds the camera at the position transform. It looks at the first that
 * applies: three units ahead of that transform (targetforward), three units behind it
 * (targetback), a point height along t's up when t is set, or the same point above the player. The
 * field of view changes only when fieldOfView is above zero.
 */
using System;
using UnityEngine;

public class Static_CameraState : CameraState
{
	public Transform position;
	public Transform t;
	public bool targetforward, targetback;
	
	public float height = 2f, fieldOfView = -1f;

	public override void Initialize ()
	{
		if(fieldOfView > 0)
		{
			CameraController.GameCamera.fieldOfView = fieldOfView;
		}
	}

	void Start ()
	{
        if (currentVector == Vector3.zero)
        {
        }
	}

	public override void SetPosition ()
	{
		camera_position = position.position;

		// The direction is measured from the camera's current position, not from camera_position,
		// so it lags while the camera is still moving there.
		currentVector = Level_Controller.player.transform.position - CameraController.GameCamera.transform.position;
		currentVector.Normalize ();
	}

	public override void SetTarget ()
	{
		if (targetforward)
		{
			camera_target = position.position + position.forward * 3;
		} else if (targetback)
		{
			camera_target = position.position - position.forward * 3;
		} else if (!t)
		{
			camera_target = Level_Controller.player.transform.position + Level_Controller.player.transform.up * height;
		} else
		{
			camera_target = t.position + t.up * height;
		}
	}

	public override void SetGravity ()
	{
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize ();
	}
}
