/*
 * A camera state that orbits a center transform. The camera stays centerDistance from center along
 * the horizontal direction centerVector, at the player's height plus heightFactor. It looks at the
 * player, or at t when t is set. Initialize seeds centerVector as the flattened direction from
 * center to the player. SetPosition turns centerVector only while the player is more than
 * maxDistance from the camera horizontally.
 */
using System;
using UnityEngine;

public class RadialCameraState : CameraState
{
	public Transform center;
	public Transform t;
	
	public float height = 2, heightFactor = 3, centerDistance = 6, maxDistance = 5, rotationSpeed = 10;
	/// <summary>
	/// At zero or below, the camera's field of view is left as it is.
	/// </summary>
	public float fieldOfView = -1f;

	Vector3 centerVector;

	public override void Initialize ()
	{
		if(fieldOfView > 0)
		{
			CameraController.GameCamera.fieldOfView = fieldOfView;
		}

		centerVector = Level_Controller.player.transform.position - center.position;
		// Only the x and z of centerVector are used when placing the camera, so its vertical part
		// is removed here.
		centerVector -= Vector3.Project(centerVector, Vector3.up);
		centerVector.Normalize ();
	}

	void Start ()
	{
        if (currentVector == Vector3.zero)
        {
        }
	}

	public override void SetPosition ()
	{
	    float TimeScale = TimeWrapper.ModifiedTimeScale;
        float prevPlayerHeight;
		Vector3 rotationNormal, rotatedVector;

        prevPlayerHeight = Level_Controller.player.transform.position.y + heightFactor;

		rotatedVector = Level_Controller.player.transform.position - CameraController.GameCamera.transform.position;
		rotatedVector -= Vector3.Project (rotatedVector, Vector3.up);

		if (rotatedVector.magnitude > maxDistance)
		{
			rotationNormal = Vector3.up;

			Vector3 c = Vector3.Cross (centerVector, rotatedVector);
			// The sign of the y of the cross product sets which way centerVector turns about world
			// up.
			if (c.y < 0)
			{
				rotationNormal = -rotationNormal;
			}

			// The step is rotationSpeed degrees per second of deltaTime divided by
			// ModifiedTimeScale. For example, a value of 0.5 doubles the turn per frame.
			centerVector = Quaternion.AngleAxis (rotationSpeed * Time.deltaTime / TimeScale, rotationNormal) * centerVector;

		}

		camera_position = new Vector3 (center.position.x + centerVector.x * centerDistance, prevPlayerHeight, center.position.z + centerVector.z * centerDistance);

		currentVector = Level_Controller.player.transform.position - camera_position;
		currentVector.Normalize ();
	}

	public override void SetTarget ()
	{
		if (!t)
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
