using UnityEngine;

/// <summary>
/// Boss camera that keeps an enemy in view: it sits behind the player, on the far side of the
/// player from the enemy, and looks at the enemy, so both stay on screen. Kinds say which enemy
/// by GetTransformToFollow; while it gives none, the camera stays behind the player along the
/// last direction and looks at the player.
/// </summary>
public abstract class EnemyTrackCameraState : CameraState
{
	public float distance = 8f;
	public float height = 3f;
	public float targetHeight = 1.5f;

	protected abstract Transform GetTransformToFollow();

	public override void SetPosition()
	{
		Transform player = Level_Controller.player.transform;
		Transform followed = GetTransformToFollow();
		if (followed)
		{
			Vector3 direction = followed.position - player.position;
			// Kept level with the player; a direction too short to trust leaves the last one.
			direction -= Vector3.Project(direction, player.up);
			if (direction.magnitude > 1f)
			{
				currentVector = direction.normalized;
			}
		}
		camera_position = player.position - currentVector * distance + player.up * height;
	}

	public override void SetTarget()
	{
		Transform player = Level_Controller.player.transform;
		Transform followed = GetTransformToFollow();
		camera_target = followed ? followed.position + player.up * targetHeight : player.position + player.up * targetHeight;
	}

	public override void SetGravity()
	{
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize();
	}
}
