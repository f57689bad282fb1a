/*
 * Runs one attack of a character. On entry it picks a direction and an optional enemy target,
 * moves the listed objects onto weapon bones, starts the first weapon clip and calls the SetAttack
 * hook. On each active frame it steers toward the target, drives the rigidbody along two speed
 * curves and opens or closes weapon trails inside their time windows. On exit it turns collisions
 * back on, stops the trails, calls EndAttack and returns the moved objects to their old parents.
 * Progress is always currentTimeInOperation measured against duration.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterAttackState : CharacterState
{
	[Serializable]
	public class transformPair
	{
		public Transform original;

		public Transform weapon;
	}

	public bool ignoresEnemyCollisions;

	public bool autoTracks;

	public bool checksInput = true;

	public float targetDistance = 5f;

	public float targetAngle = 90f;

	public float maximumRotation = 3f;

	protected float downwardsSpeed = 0.2f;

	protected Enemy_CharacterController target;

	public AnimationCurve movementCurveHorizontal;

	public float movementSpeedHorizontal;

	public AnimationCurve movementCurveVertical;

	public float movementSpeedVertical;

	public bool goesIntoFall;

	public WeaponTrail[] trails;

	protected WeaponTrail[] currentTrails;

	public Vector2[] trailActivationPoints;

	public ParticleSystem[] AttackTrailParticles;

	public Animation weaponAnimator;

	public AnimationClip[] weaponAnimations;

	public transformPair[] weaponTransforms;

	public float startShake;

	/// <summary>
	/// Maps each moved original transform to the parent it had before SetTransforms first moved it,
	/// so ResetTransforms can put it back.
	/// </summary>
	private Hashtable setTransforms = new Hashtable();

	public bool adjustToNormal = true;

	public override void AwakeBehaviour()
	{
		// Each system is started with emission off, so UpdateTrails can switch emission on and off
		// later. Every entry must be non-null here, unlike in UpdateTrails.
		foreach (ParticleSystem particleSystem in AttackTrailParticles)
		{
			particleSystem.Play();
			particleSystem.enableEmission = false;
		}
	}

	public virtual void SetAttack()
	{
	}

	public virtual void EndAttack()
	{
	}

	public override void SetBehaviour()
	{
		// SetTarget runs before SetAttack, so subclass setup already sees the chosen target and
		// moveDir.
		SetTarget();
		SetTransforms();
		if (ignoresEnemyCollisions)
		{
			// Collisions between layers 9 and 10 stay off for the whole attack, and EndBehaviour
			// turns them back on.
			Physics.IgnoreLayerCollision(9, 10, true);
		}
		// A fresh array for each attack lets every trail spawn again within this attack's window.
		currentTrails = new WeaponTrail[trails.Length];
		SetAnimation();
		SetAttack();
		if (startShake > 0f)
		{
			Level_Controller.ShakeCam(startShake, base.transform.position + base.transform.up * 0.5f);
		}
	}

	private void SetAnimation()
	{
		// Stopping the first weapon clip while it still plays makes CrossFade start it again from
		// the beginning.
		if ((bool)weaponAnimator && weaponAnimations.Length != 0 && weaponAnimator.IsPlaying(weaponAnimations[0].name))
		{
			weaponAnimator.Stop(weaponAnimations[0].name);
		}
		if (weaponAnimator != null && weaponAnimations.Length != 0)
		{
			weaponAnimator[weaponAnimations[0].name].speed = animationsSpeeds[0] * player.speedFactor;
			// Fade time shrinks as the speed factor grows: crossFadeSpeed 0.2 at speedFactor 2
			// fades in 0.1 seconds.
			weaponAnimator.CrossFade(weaponAnimations[0].name, crossFadeSpeed * (1f / player.speedFactor));
		}
	}

	/// <summary>
	/// With stick input past the dead zone, the living enemy with the smallest angle below
	/// targetAngle from the input wins. Without input, moveDir keeps its previous value, and the
	/// angle limit doubles and stays fixed. The nearest living enemy inside that limit then wins;
	/// with targetAngle 90 it accepts any angle below 180 degrees.
	/// </summary>
	protected virtual void SetTarget()
	{
		target = null;
		bool hasInput = false;
		if (checksInput)
		{
			Vector3 axisInput = GameInput.GetAxisInput(player.currentNormal);
			if (axisInput.magnitude > GameInput.comboDeadZone)
			{
				moveDir = axisInput;
				moveDir.Normalize();
				hasInput = true;
			}
		}
		if (!autoTracks)
		{
			return;
		}
		Collider[] colliders = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);
		float bestAngle = targetAngle;
		float bestDistance = targetDistance * 2f;
		if (!hasInput)
		{
			bestAngle = targetAngle * 2f;
		}
		Collider[] candidates = colliders;
		foreach (Collider collider in candidates)
		{
			float angle = Vector3.Angle(collider.transform.position - base.transform.position, moveDir);
			float distance = Vector3.Distance(collider.transform.position, base.transform.position);
			if (hasInput)
			{
				Enemy_CharacterController component = collider.gameObject.GetComponent<Enemy_CharacterController>();
				if (component != null && component.currentHealth > 0 && angle < bestAngle)
				{
					bestAngle = angle;
					target = component;
				}
			}
			else if (distance <= bestDistance && angle < bestAngle)
			{
				Enemy_CharacterController enemy = collider.gameObject.GetComponent<Enemy_CharacterController>();
				if (enemy != null && enemy.currentHealth > 0)
				{
					bestDistance = distance;
					target = enemy;
				}
			}
		}
		if (target != null)
		{
			// Once a target is found, moveDir points straight at it, flattened against the current
			// normal when adjustToNormal is set.
			moveDir = target.transform.position - base.transform.position;
			if (adjustToNormal)
			{
				moveDir -= Vector3.Project(moveDir, player.currentNormal);
			}
			moveDir.Normalize();
		}
	}

	public void SetTransforms()
	{
		transformPair[] pairs = weaponTransforms;
		foreach (transformPair transformPair in pairs)
		{
			// The parent is recorded only once, so calling SetTransforms twice before
			// ResetTransforms still keeps the real parent rather than the weapon.
			if (!setTransforms.ContainsKey(transformPair.original))
			{
				setTransforms.Add(transformPair.original, transformPair.original.parent);
			}
			transformPair.original.parent = transformPair.weapon;
			transformPair.original.localPosition = Vector3.zero;
			transformPair.original.localRotation = Quaternion.identity;
		}
	}

	public void ResetTransforms()
	{
		// When this state's part is not the player's current weapon, the moved objects are hidden
		// before they are returned.
		if (player.current_Weapon != statePart)
		{
			transformPair[] pairs = weaponTransforms;
			foreach (transformPair transformPair in pairs)
			{
				Renderer[] componentsInChildren = transformPair.original.GetComponentsInChildren<Renderer>();
				Renderer[] renderers = componentsInChildren;
				foreach (Renderer renderer in renderers)
				{
					renderer.enabled = false;
				}
			}
		}
		transformPair[] restorePairs = weaponTransforms;
		foreach (transformPair restorePair in restorePairs)
		{
			// Uses the entry made by SetTransforms and then removes it, so the next SetTransforms
			// records the parent afresh.
			restorePair.original.parent = (Transform)setTransforms[restorePair.original];
			setTransforms.Remove(restorePair.original);
			restorePair.original.localPosition = Vector3.zero;
			restorePair.original.localRotation = Quaternion.identity;
		}
	}

	public override void UpdateBehaviour()
	{
		if (activeState)
		{
			UpdateMovement();
			UpdateTrails();
		}
	}

	/// <summary>
	/// Unity calls this every frame even while the state is inactive, keeping every clip's speed
	/// tied to speedFactor. Weapon clip i is set only when weaponAnimations has an index i.
	/// </summary>
	private void Update()
	{
		for (int i = 0; i < animations.Length; i++)
		{
			player.model_animation[animations[i].name].speed = animationsSpeeds[i] * player.speedFactor;
			if ((bool)weaponAnimator && weaponAnimations.Length > i)
			{
				weaponAnimator[weaponAnimations[i].name].speed = animationsSpeeds[i] * player.speedFactor;
			}
		}
		UpdateAnimation();
	}

	public virtual void UpdateMovement()
	{
		// Hands over to falling once off the ground past the cancel point: with cancelPoint 0.5
		// and duration 1, that is after 0.5 seconds.
		if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * (float)(UpgradeValue<float>)duration)
		{
			player.SetFall();
		}
		if (target != null)
		{
			// Turns moveDir toward the target by at most maximumRotation radians per second,
			// scaled by speedFactor.
			moveDir = Vector3.RotateTowards(moveDir, target.transform.position - base.transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1f);
		}
		if (adjustToNormal)
		{
			moveDir -= Vector3.Project(moveDir, player.currentNormal);
		}
		moveDir.Normalize();
		player.RigidBody.velocity = Vector3.zero;
		// Both curves are sampled at normalised time: 0.4 seconds into a 0.8 second attack samples
		// them at 0.5. Horizontal speed goes along moveDir and vertical speed along the current
		// normal.
		player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / Mathf.Abs((float)(UpgradeValue<float>)duration)) * movementSpeedHorizontal * player.speedFactor + player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / Mathf.Abs((float)(UpgradeValue<float>)duration)) * movementSpeedVertical * player.speedFactor;
		if (goesIntoFall)
		{
			player.RigidBody.velocity -= player.currentNormal * downwardsSpeed;
		}
	}

	private void UpdateTrails()
	{
		for (int i = 0; i < trails.Length; i++)
		{
			// Trail i spawns once, as a copy of its template under the same parent, while time is
			// between the x and y fractions of duration. With duration 1 and point (0.2, 0.6), it
			// spawns between 0.2 and 0.6 seconds and stops emitting after 0.6.
			if (currentTrails[i] == null && currentTimeInOperation > (float)(UpgradeValue<float>)duration * trailActivationPoints[i].x && currentTimeInOperation < (float)(UpgradeValue<float>)duration * trailActivationPoints[i].y)
			{
				currentTrails[i] = UnityEngine.Object.Instantiate(trails[i].gameObject).GetComponent<WeaponTrail>();
				currentTrails[i].transform.parent = trails[i].transform.parent;
				currentTrails[i].transform.position = trails[i].transform.position;
				currentTrails[i].transform.rotation = trails[i].transform.rotation;
				currentTrails[i].StartTrail();
				if (AttackTrailParticles != null && AttackTrailParticles.Length > i && AttackTrailParticles[i] != null)
				{
					AttackTrailParticles[i].Stop();
					AttackTrailParticles[i].Play();
					AttackTrailParticles[i].enableEmission = true;
				}
			}
			else if (currentTrails[i] != null && currentTimeInOperation > (float)(UpgradeValue<float>)duration * trailActivationPoints[i].y)
			{
				currentTrails[i].emit = false;
				if (AttackTrailParticles != null && AttackTrailParticles.Length > i && AttackTrailParticles[i] != null)
				{
					AttackTrailParticles[i].enableEmission = false;
				}
			}
		}
	}

	public override void EndBehaviour()
	{
		if (ignoresEnemyCollisions)
		{
			Physics.IgnoreLayerCollision(9, 10, false);
			CapsuleCollider capCollider = player.CapCollider;
			RaycastHit hitInfo;
			// If the player's capsule, at 90% radius, overlaps an enemy and a 2-unit ray cast
			// forward from 2 units behind at half height hits one, the player moves to one radius
			// behind the hit point. Subtracting half of up cancels the raised ray origin.
			if (Physics.CheckCapsule(player.transform.position + player.transform.up * capCollider.radius, player.transform.position + player.transform.up * (capCollider.height - capCollider.radius), capCollider.radius * 0.9f, player.enemy_LayerMask) && Physics.Raycast(player.transform.position - player.transform.forward * 2f + player.transform.up / 2f, player.transform.forward, out hitInfo, 2f, player.enemy_LayerMask))
			{
				player.RigidBody.MovePosition(hitInfo.point - player.transform.forward * capCollider.radius - player.transform.up / 2f);
			}
		}
		for (int i = 0; i < trails.Length; i++)
		{
			if (currentTrails[i] != null)
			{
				// Trail copies are only told to stop emitting here, not destroyed.
				currentTrails[i].emit = false;
			}
		}
		ParticleSystem[] attackTrailParticles = AttackTrailParticles;
		foreach (ParticleSystem particleSystem in attackTrailParticles)
		{
			particleSystem.enableEmission = false;
		}
		EndAttack();
		ResetTransforms();
	}
}
