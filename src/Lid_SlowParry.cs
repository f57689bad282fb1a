/*
 * Runs a delayed shield parry and then a guarded walk for as long as the hard attack button stays
 * held. Unlike the fast variant, the controller's parry flag starts lowered and rises only after
 * half of parryLength (scaled by speedFactor). The target is re-chosen every parry frame, and
 * moveDir is turned toward it. After the parry, the walk phase moves from stick input, optionally
 * locks onto an enemy for the indicator and custom camera, and deflects velocity off steep walls.
 * UpdateAnimation and EndBehaviour share the thisIsParrying and moving flags with it.
 */
using UnityEngine;

public class Lid_SlowParry : CharacterState
{
	public static float targetAngle = 75;

	public static float targetDistance = 3;

	/// <summary>
	/// Radius of the post-parry lock search, wider than the parry reach of targetDistance.
	/// </summary>
	public static float lockTargetDistance = 10;

	public static float maximumRotation = 3;

	private Enemy_CharacterController target;

	public float characterMoveSpeed = 10;

	private bool moving;

	private float velMagnitude;

	private bool thisIsParrying;

	public float parryLength = 0.5f;

	private float downwardsSpeed = 0.5f;

	/// <summary>
	/// Set once the controller reports inlock and not cleared until the next SetBehaviour.
	/// </summary>
	private bool inLock;

	public ParticleSystem effectParticles;

	private float fallTime;

	private float fallIntime = 0.1f;

	/// <summary>
	/// The parry flag stays false here; the blocking window opens later, in UpdateBehaviour.
	/// </summary>
	public override void SetBehaviour()
	{
		if (effectParticles)
		{
			effectParticles.Simulate(0.0005f, withChildren: false);
			effectParticles.Play(withChildren: false);
		}
		characterMoveSpeed = GetComponent<Lid_Controller>().GetMoveSpeed();
		ActivateBlockers();
		player.RigidBody.velocity = Vector3.zero;
		player.currentNormal = GetGroundNormal(base.transform.position);
		GetComponent<Lid_Controller>().isParrying = false;
		thisIsParrying = true;
		target = null;
		inLock = false;
		GetComponent<Shield_Lock_Indicator>().inLock = false;
		// Starting the indicator at the player lets its Lerp slide out toward the first locked
		// target.
		GetComponent<Shield_Lock_Indicator>().targetLockPosition = player.transform.position;
		GetComponent<Shield_Lock_Indicator>().targetLockTimer = 0f;
	}

	public override void UpdateBehaviour()
	{
		if (!activeState)
		{
			return;
		}
		if (!thisIsParrying)
		{
			// Letting go of the hard attack button, or switching weapons, returns to walking.
			if (!GameInput.IsPressed(InputButton.AttackHard) || player.current_Weapon != base.gameObject.GetComponent<CollectiblePart>())
			{
				player.SetWalk();
				return;
			}
			if (!CheckGround())
			{
				// Brief gaps in ground contact are ignored. Only more than 0.1 s of accumulated,
				// speed-scaled airtime triggers SetFall.
				fallTime += Time.deltaTime * player.speedFactor;
				if (fallTime > fallIntime)
				{
					player.SetFall();
					upDir = player.gravityVector;
					return;
				}
			}
			else
			{
				fallTime = 0f;
			}
			if ((bool)GetComponent<Lid_Controller>().inlock)
			{
				inLock = true;
			}
			if (inLock)
			{
				Vector3 cameraInput = GameInput.GetCameraInput();
				Collider[] enemiesInLockRange = Physics.OverlapSphere(player.transform.position, lockTargetDistance, player.enemy_LayerMask);
				if (cameraInput.x > 0.3f || cameraInput.x < -0.3f)
				{
					// A stick flick past 0.3 moves the lock to the enemy on that side nearest in
					// angle to the current look direction, ignoring the current target.
					float bestAngle = 180f;
					foreach (Collider collider in enemiesInLockRange)
					{
						if (!(collider.gameObject.GetComponent<Enemy_CharacterController>() != target))
						{
							continue;
						}
						Vector3 lookDir = moveDir;
						if (target)
						{
							lookDir = target.transform.position - base.transform.position;
						}
						float angle = Vector3.Angle(collider.transform.position - base.transform.position, lookDir);
						if (angle < bestAngle)
						{
							Vector3 side = Vector3.Cross(collider.transform.position - base.transform.position, moveDir);
							// The sign of the cross product projected on upDir gives the enemy's
							// side of moveDir, and it must oppose the sign of the stick x input as
							// written.
							if ((Vector3.Dot(side, upDir) > 0f && cameraInput.x < 0f) || (Vector3.Dot(side, upDir) < 0f && cameraInput.x > 0f))
							{
								bestAngle = angle;
								target = collider.gameObject.GetComponent<Enemy_CharacterController>();
							}
						}
					}
				}
				// Without a target, the closest enemy inside lockTargetDistance is taken.
				if (target == null)
				{
					float closestDistance = 1000f;
					foreach (Collider nearCollider in enemiesInLockRange)
					{
						if ((nearCollider.transform.position - base.transform.position).magnitude < closestDistance)
						{
							closestDistance = (nearCollider.transform.position - base.transform.position).magnitude;
							target = nearCollider.gameObject.GetComponent<Enemy_CharacterController>();
						}
					}
				}
				if (target != null)
				{
					camera_State = CameraController.CameraStates.CUSTOM;
					moveDir = target.transform.position - player.transform.position;
					moveDir.Normalize();
					GetComponent<Shield_Lock_Indicator>().targetLockPosition = Vector3.Lerp(GetComponent<Shield_Lock_Indicator>().targetLockPosition, target.transform.position + target.transform.up * target.CapCollider.center.y, GetComponent<Shield_Lock_Indicator>().targetLockInterpolation);
					GetComponent<Shield_Lock_Indicator>().inLock = true;
				}
				else
				{
					camera_State = CameraController.CameraStates.STANDARD;
					GetComponent<Shield_Lock_Indicator>().inLock = false;
				}
			}
			Vector3 groundNormal = GetGroundNormal(base.transform.position, base.transform.position + base.transform.up / 2f);
			player.currentNormal = groundNormal;
			upDir = player.gravityVector;
			Vector3 inputVelocity = GameInput.GetAxisInput(player.gravityVector) * characterMoveSpeed;
			// Below 0.05, velocity is zeroed and only moveDir's tilt into the ground normal is
			// removed.
			if (inputVelocity.magnitude < 0.05f)
			{
				moving = false;
				player.RigidBody.velocity = Vector3.zero;
				moveDir -= Vector3.Project(moveDir, player.currentNormal);
				moveDir.Normalize();
			}
			else
			{
				moving = true;
				inputVelocity -= Vector3.Dot(inputVelocity, player.currentNormal) * player.currentNormal;
				velMagnitude = inputVelocity.magnitude;
				inputVelocity -= Vector3.Project(inputVelocity, player.currentNormal);
				inputVelocity.Normalize();
				// With a locked target the facing stays on the target, so movement becomes
				// strafing.
				if (!inLock || !(target != null))
				{
					moveDir = inputVelocity;
				}
				else
				{
					moveDir -= Vector3.Project(moveDir, player.currentNormal);
					moveDir.Normalize();
				}
				player.RigidBody.velocity = inputVelocity * velMagnitude * player.speedFactor;
			}
			// Subtracting downwardsSpeed along the normal keeps a small push toward the surface,
			// even when standing still.
			player.RigidBody.velocity = player.RigidBody.velocity - downwardsSpeed * player.currentNormal * player.speedFactor;
			Vector3 wallPoint = CheckCollision(player.transform.position + player.RigidBody.velocity * Time.deltaTime * player.speedFactor + player.CapCollider.radius * player.currentNormal, player.transform.position - player.RigidBody.velocity * Time.deltaTime * player.speedFactor + player.CapCollider.radius * player.currentNormal);
			if (!(wallPoint != Vector3.zero))
			{
				return;
			}
			Vector3 wallNormal = GetGroundNormal(wallPoint);
			// Only hits whose normal is at least maxSlope from gravity are treated as walls.
			if (!(wallNormal != Vector3.zero) || !(Vector3.Angle(wallNormal, player.gravityVector) >= CharacterState.maxSlope))
			{
				return;
			}
			wallNormal -= Vector3.Project(wallNormal, player.currentNormal);
			Vector3 toWall = wallPoint - player.transform.position;
			// A close wall cancels the into-wall component; a farther one reflects it by
			// subtracting it twice.
			if (toWall.magnitude < player.RigidBody.velocity.magnitude)
			{
				player.RigidBody.velocity -= Vector3.Project(player.RigidBody.velocity, wallNormal);
			}
			else
			{
				player.RigidBody.velocity -= Vector3.Project(player.RigidBody.velocity, wallNormal) * 2f;
			}
		}
		else
		{
			if (currentTimeInOperation > parryLength * player.speedFactor / 2f)
			{
				GetComponent<Lid_Controller>().isParrying = true;
			}
			foreach (Player_Attack attack in attacks)
			{
				attack.UpdateAttack(currentTimeInOperation / parryLength);
			}
			if (currentTimeInOperation > parryLength * player.speedFactor)
			{
				thisIsParrying = false;
				GetComponent<Lid_Controller>().isParrying = false;
			}
			Collider[] enemiesInReach = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);
			// Clearing the target every frame lets the pick change during the parry. After the
			// first enemy inside the cone is taken, a later one replaces it only if it is
			// attacking.
			target = null;
			float coneAngle = targetAngle;
			foreach (Collider enemyCollider in enemiesInReach)
			{
				float enemyAngle = Vector3.Angle(enemyCollider.transform.position - base.transform.position, moveDir);
				if (enemyAngle < coneAngle && (target == null || enemyCollider.gameObject.GetComponent<Enemy_CharacterController>().currentState.type == EnemyState.StateType.ATTACK))
				{
					enemyAngle = coneAngle;
					target = enemyCollider.gameObject.GetComponent<Enemy_CharacterController>();
				}
			}
			if (target != null)
			{
				// RotateTowards limits turning to maximumRotation radians per second scaled by
				// speedFactor, for example 0.05 radians per frame at 60 fps.
				moveDir = Vector3.RotateTowards(moveDir, target.transform.position - base.transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1f);
			}
			moveDir -= Vector3.Project(moveDir, player.currentNormal);
			moveDir.Normalize();
		}
	}

	public override void UpdateAnimation()
	{
		if (!activeState)
		{
			return;
		}
		if (!thisIsParrying)
		{
			float moveSpeedRatio = velMagnitude / characterMoveSpeed;
			// A sign flip keeps the walk rate positive. It is then scaled by velMagnitude over
			// full speed; for example, 5 of 10 halves it.
			float walkAnimationSpeed = animationLoops * animations[0].length / (float)duration;
			if (walkAnimationSpeed < 0f)
			{
				walkAnimationSpeed *= -1f;
			}
			player.model_animation[animations[1].name].speed = walkAnimationSpeed * moveSpeedRatio * player.speedFactor;
			player.model_animation[animations[2].name].speed = player.speedFactor;
			if (moving)
			{
				if (!player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					// Crossfades only when the clip isn't already playing, with fade time divided
					// by speedFactor.
					player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1f / player.speedFactor));
				}
			}
			else if (!player.model.GetComponent<Animation>().IsPlaying(animations[2].name))
			{
				player.model.GetComponent<Animation>().CrossFade(animations[2].name, crossFadeSpeed * (1f / player.speedFactor));
			}
		}
		else
		{
			// Makes the parry clip span exactly parryLength; for example, a 1 s clip plays at
			// speed 2 for parryLength 0.5.
			float parryAnimationSpeed = animations[0].length / parryLength;
			player.model_animation[animations[0].name].speed = parryAnimationSpeed * player.speedFactor;
		}
	}

	/// <summary>
	/// Contacts no steeper than maxSlope reset upDir and apply the ground normal sampled before the
	/// loop.
	/// </summary>
	public override void GroundCollision(Collision collision)
	{
		Vector3 groundNormal = GetGroundNormal(base.transform.position, base.transform.position + base.transform.up / 2f);
		ContactPoint[] contacts = collision.contacts;
		for (int i = 0; i < contacts.Length; i++)
		{
			ContactPoint contactPoint = contacts[i];
			if (Vector3.Angle(contactPoint.normal, player.gravityVector) <= CharacterState.maxSlope)
			{
				upDir = player.gravityVector;
				player.currentNormal = groundNormal;
			}
		}
	}

	public override void GroundCollisionStay(Collision collision)
	{
		Vector3 groundNormal = GetGroundNormal(base.transform.position, base.transform.position + base.transform.up / 2f);
		ContactPoint[] contacts = collision.contacts;
		for (int i = 0; i < contacts.Length; i++)
		{
			ContactPoint contactPoint = contacts[i];
			if (Vector3.Angle(contactPoint.normal, player.gravityVector) <= CharacterState.maxSlope)
			{
				upDir = player.gravityVector;
				player.currentNormal = groundNormal;
			}
		}
	}

	/// <summary>
	/// Lowers the shared parry and indicator flags and removes the blockers when the state is left.
	/// </summary>
	public override void EndBehaviour()
	{
		thisIsParrying = false;
		GetComponent<Shield_Lock_Indicator>().inLock = false;
		GetComponent<Lid_Controller>().isParrying = false;
		DeActivateBlockers();
		if (effectParticles)
		{
			effectParticles.Stop();
		}
	}
}
