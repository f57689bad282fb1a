/*
 * Runs a quick shield parry and then a guarded walk for as long as the soft attack button stays
 * held. SetBehaviour raises the controller's parry flag at once. UpdateBehaviour first times the
 * parry: the flag drops after half of parryLength (scaled by speedFactor), the phase ends after
 * all of it, and meanwhile moveDir is steered toward a nearby enemy. After that it moves the
 * character from stick input, can lock onto an enemy that drives the Shield_Lock_Indicator and the
 * custom camera, and slides along steep walls. UpdateAnimation chooses clips from the same flags,
 * and EndBehaviour clears the shared parry and lock flags.
 */
using UnityEngine;

public class Lid_FastParry : CharacterState
{
	/// <summary>
	/// Half-angle in degrees of the cone ahead of moveDir in which an enemy within targetDistance
	/// can become the parry target.
	/// </summary>
	public static float targetAngle = 75;

	public static float targetDistance = 3;

	public static float lockTargetDistance = 10;

	/// <summary>
	/// Radians per second passed to RotateTowards while turning toward the parry target.
	/// </summary>
	public static float maximumRotation = 3;

	/// <summary>
	/// Kept across both phases, so a target found during the parry is the starting lock target
	/// afterwards.
	/// </summary>
	private Enemy_CharacterController target;

	public float characterMoveSpeed = 10;

	private bool moving;

	/// <summary>
	/// Input speed on the ground plane from the last moving frame; it is not reset when the stick
	/// is released.
	/// </summary>
	private float velMagnitude;

	private bool thisIsParrying;

	public float parryLength = 0.5f;

	private float downwardsSpeed = 0.5f;

	/// <summary>
	/// Latched once the controller reports inlock, and cleared only by SetBehaviour.
	/// </summary>
	private bool inLock;

	public ParticleSystem effectParticles;

	private float fallTime;

	/// <summary>
	/// Seconds off the ground, scaled by speedFactor, that are tolerated before switching to the
	/// fall state.
	/// </summary>
	private float fallIntime = 0.1f;

	/// <summary>
	/// Clears target, lock and indicator state so nothing carries over from an earlier activation.
	/// Because the parry flag goes up immediately, the first half of the parry is the blocking
	/// window.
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
		GetComponent<Lid_Controller>().isParrying = true;
		thisIsParrying = true;
		target = null;
		inLock = false;
		GetComponent<Shield_Lock_Indicator>().inLock = false;
		// The indicator's Lerp starts from the player's position, so it glides out to the first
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
			// Releasing the button or switching to another weapon ends the state.
			if (!GameInput.IsPressed(InputButton.AttackSoft) || player.current_Weapon != base.gameObject.GetComponent<CollectiblePart>())
			{
				player.SetWalk();
				return;
			}
			// Off-ground time adds up across frames and resets on landing. For example, at 60 fps
			// and speedFactor 1, seven airborne frames (about 0.117 s) exceed 0.1 and switch to
			// falling.
			if (!CheckGround())
			{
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
					// With a sideways flick past the 0.3 deadzone, this picks the enemy on the
					// flicked side with the smallest angle from the current look direction. The
					// current target is skipped.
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
							// The sign of the cross product against upDir tells which side of
							// moveDir the enemy is on. Only enemies whose side matches the sign of
							// the stick input qualify.
							if ((Vector3.Dot(side, upDir) > 0f && cameraInput.x < 0f) || (Vector3.Dot(side, upDir) < 0f && cameraInput.x > 0f))
							{
								bestAngle = angle;
								target = collider.gameObject.GetComponent<Enemy_CharacterController>();
							}
						}
					}
				}
				// With no target, it falls back to the nearest enemy in range; 1000 is only a
				// starting bound.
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
					// Each frame the indicator covers targetLockInterpolation of the remaining gap
					// to the target's collider-centre height; for example, 0.2 closes 20%.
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
			// Input under 0.05 counts as standing still, so the body stops and moveDir is only
			// flattened onto the ground plane.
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
				// Unlocked, the character faces where it walks. Locked with a target, it keeps
				// facing the target while velocity follows the input.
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
			player.RigidBody.velocity = player.RigidBody.velocity - downwardsSpeed * player.currentNormal * player.speedFactor;
			// Probes for a wall between one frame's step ahead and one behind, both raised by the
			// capsule radius. A zero result means nothing was hit.
			Vector3 wallPoint = CheckCollision(player.transform.position + player.RigidBody.velocity * Time.deltaTime * player.speedFactor + player.GetComponent<CapsuleCollider>().radius * player.currentNormal, player.transform.position - player.RigidBody.velocity * Time.deltaTime * player.speedFactor + player.GetComponent<CapsuleCollider>().radius * player.currentNormal);
			if (!(wallPoint != Vector3.zero))
			{
				return;
			}
			Vector3 wallNormal = GetGroundNormal(wallPoint);
			// Surfaces at or beyond maxSlope from gravity count as walls; flatter hits leave the
			// velocity alone.
			if (!(wallNormal != Vector3.zero) || !(Vector3.Angle(wallNormal, player.gravityVector) >= CharacterState.maxSlope))
			{
				return;
			}
			wallNormal -= Vector3.Project(wallNormal, player.currentNormal);
			Vector3 toWall = wallPoint - player.transform.position;
			// A wall nearer than the velocity's magnitude removes the velocity component along the
			// flattened wall normal. A farther one subtracts it twice, which reflects that
			// component.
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
			if (currentTimeInOperation > parryLength * player.speedFactor)
			{
				thisIsParrying = false;
			}
			foreach (Player_Attack attack in attacks)
			{
				// Attacks receive progress as a fraction of parryLength; for example, 0.25 s in
				// with parryLength 0.5 gives 0.5.
				attack.UpdateAttack(currentTimeInOperation / parryLength);
			}
			if (currentTimeInOperation > parryLength * player.speedFactor / 2f)
			{
				GetComponent<Lid_Controller>().isParrying = false;
			}
			Collider[] enemiesInReach = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);
			// Searching happens only while no target is held, so the first pick stays for the rest
			// of the parry. Within one pass, a later enemy in the cone replaces the pick only if
			// it is in the ATTACK state.
			if (target == null)
			{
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
			}
			if (target != null)
			{
				// At 60 fps and speedFactor 1 this turns at most 3/60 = 0.05 radians (about 2.9
				// degrees) per frame.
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
			// The walk clip rate follows the speed fraction. For example, animationLoops 2, clip
			// length 0.5 and duration 1 give 1, and velMagnitude 5 of 10 halves that to 0.5 before
			// speedFactor.
			float moveSpeedRatio = velMagnitude / characterMoveSpeed;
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
			// Stretches the parry clip to last parryLength; for example, a 1 s clip with
			// parryLength 0.5 plays at speed 2.
			float parryAnimationSpeed = animations[0].length / parryLength;
			player.model_animation[animations[0].name].speed = parryAnimationSpeed * player.speedFactor;
		}
	}

	/// <summary>
	/// Any contact within maxSlope of gravity counts as ground and applies the normal sampled once
	/// before the loop.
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
	/// Clears the shared parry and lock flags so the controller and indicator don't stay active
	/// after the state ends.
	/// </summary>
	public override void EndBehaviour()
	{
		GetComponent<Shield_Lock_Indicator>().inLock = false;
		GetComponent<Lid_Controller>().isParrying = false;
		thisIsParrying = false;
		DeActivateBlockers();
		if (effectParticles)
		{
			effectParticles.Stop();
		}
	}
}
