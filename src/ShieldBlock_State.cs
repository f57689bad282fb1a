using UnityEngine;

/// <summary>
/// Guard of a lid-type shield (Lid_Controller): the shield's blockers turn solid and the player
/// walks at the lid's move speed for as long as toHold stays pressed with the shield in hand. The
/// lid's locking camera is used meanwhile; while it holds a target the player faces it.
/// </summary>
public class ShieldBlock_State : CharacterState
{
	public InputButton toHold = InputButton.AttackSoft;

	private Lid_Controller lid;
	private float characterMoveSpeed = 10f;
	private float downwardsSpeed = 0.5f;
	private float fallTime;
	private float fallIntime = 0.1f;
	private bool moving;

	public override void SetBehaviour()
	{
		lid = GetComponent<Lid_Controller>();
		characterMoveSpeed = lid.GetMoveSpeed();
		ActivateBlockers();
		player.RigidBody.velocity = Vector3.zero;
		fallTime = 0;
		if (lid.cameraState != null)
		{
			CameraController._instance.SetState(lid.cameraState);
			lid.cameraState.SetUpIndicator();
		}
	}

	public override void UpdateBehaviour()
	{
		if (!activeState)
		{
			return;
		}
		if (!GameInput.IsPressed(toHold) || player.current_Weapon != lid)
		{
			player.SetWalk();
			return;
		}
		// Being off the ground is tolerated for fallIntime scaled seconds, so small bumps do not
		// drop the player into a fall.
		if (!CheckGround())
		{
			fallTime += Time.deltaTime * player.speedFactor;
			if (fallTime > fallIntime)
			{
				player.SetFall();
				return;
			}
		}
		else
		{
			fallTime = 0;
		}
		upDir = player.gravityVector;

		Vector3 velocity = GameInput.GetAxisInput(player.gravityVector) * characterMoveSpeed;
		velocity -= Vector3.Project(velocity, player.currentNormal);
		moving = velocity.magnitude >= 0.05f;
		if (!moving)
		{
			velocity = Vector3.zero;
		}

		LockingCamera_CameraState cam = lid.cameraState;
		if (cam != null && cam.Target != null)
		{
			moveDir = cam.Target.position - player.transform.position;
		}
		else if (moving)
		{
			moveDir = velocity;
		}
		moveDir -= Vector3.Project(moveDir, player.currentNormal);
		moveDir.Normalize();
		if (moveDir == Vector3.zero)
		{
			moveDir = transform.forward;
		}

		// A small push along the negative normal keeps the player pressed onto slopes and steps.
		player.RigidBody.velocity = (velocity - downwardsSpeed * player.currentNormal) * player.speedFactor;
	}

	/// <summary>
	/// animations[0] plays while moving, animations[1] while standing.
	/// </summary>
	public override void UpdateAnimation()
	{
		if (!activeState || animations.Length < 2)
		{
			return;
		}
		AnimationClip clip = moving ? animations[0] : animations[1];
		if (!player.model_animation.IsPlaying(clip.name))
		{
			player.model_animation.CrossFade(clip.name, crossFadeSpeed * (1f / player.speedFactor));
		}
	}

	public override void EndBehaviour()
	{
		DeActivateBlockers();
		if (lid.cameraState != null)
		{
			lid.cameraState.ReleaseState();
			CameraController._instance.ReleaseState();
		}
	}
}
