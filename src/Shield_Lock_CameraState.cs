/*
 * Camera state that follows the player from behind its facing. SetGravity stores the model's up
 * axis, SetTarget aims height units above the player along it, and SetPosition steps distance
 * units back along moveDir and another height up, which is 4 back and 2 up with the defaults.
 */
using UnityEngine;

public class Shield_Lock_CameraState : CameraState
{
	public float distance = 4f;

	public float height = 1f;

	private Vector3 previousGravity;

	private void Start()
	{
		if (currentVector == Vector3.zero)
		{
			currentVector = Level_Controller.player.transform.forward;
		}
	}

	public override void SetPosition()
	{
		currentVector = Level_Controller.player.currentState.moveDir;
		Vector3 position = currentVector * (0f - distance) + camera_target + previousGravity * height;
		camera_position = position;
	}

	public override void SetTarget()
	{
		camera_target = Level_Controller.player.transform.position + previousGravity * height;
	}

	public override void SetGravity()
	{
		camera_gravity = Level_Controller.player.model.up;
		camera_gravity.Normalize();
		previousGravity = camera_gravity;
	}
}
