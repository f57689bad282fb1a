/*
 * This is a dash-and-strike special attack. CheckSet chooses the living enemy within 10 units
 * whose horizontal direction is closest to moveDir, and allows entry only when such an enemy
 * exists and canDoSpecialAttack holds. UpdateBehaviour turns toward the target and dashes until it
 * is within distanceToHit, then stops and counts attackTime. At two thirds of attackDuration it
 * deals damage if the target is within 0.75 units and switches to the ground or air follow-up
 * state. UpdateAnimation plays the dash clip while attackTime is zero and otherwise plays the
 * strike clip, timed to attackDuration.
 */
using System;
using UnityEngine;

public class Katana_SpecialAttack_State : CharacterState {

	public float moveSpeed = 20f;
	public float distanceToHit = 1f;
	public float attackDuration = 0.5f;
	/// <summary>
	/// attackTime advances with speedFactor and is reset to 0 while dashing, and UpdateAnimation
	/// relies on that zero.
	/// </summary>
	private float attackTime;
	public int attack_Damage = 2;
	public CombatSystem.Damage_Type attack_Type;
	private bool doneAttack;
	private bool attackStarted;
	public CharacterState nextGroundState;
	public CharacterState nextAirState;
	public GameObject trail;
	private GameObject currentTrail;

	private Enemy_CharacterController target;
	
	private float targetDistance = 10f;
	private float targetAngle = 180f;
	private float maximumRotation = 10f;

	private float sp;
	private int dm;

	public override bool CheckSet() {
		Collider[] cols = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);
		target = null;
		float angle = targetAngle;
		
		foreach(Collider col in cols) {
			if(col.gameObject.GetComponent<Enemy_CharacterController>() && col.gameObject.GetComponent<Enemy_CharacterController>().currentState.type != EnemyState.StateType.DEATH) {
					
				// Subtracting the projection onto gravityVector compares only the horizontal
				// offset, so height differences do not affect the choice.
				float currentAngle = Vector3.Angle(col.transform.position - transform.position - Vector3.Project(col.transform.position - transform.position, player.gravityVector), moveDir);
				if(currentAngle < angle) {
					angle = currentAngle;
					target = col.gameObject.GetComponent<Enemy_CharacterController>();
				}
			}
		}

		if(target == null || !GetComponent<Katana_Controller>().canDoSpecialAttack)
			return false;

		return true;
	}

	public override void SetBehaviour() {
		doneAttack = false;
		attackStarted = false;
		attackTime = 0;

		dm = GetComponent<Katana_Controller>().GetDamageBoost();
		player.damageBoost += dm;

		sp = GetComponent<Katana_Controller>().GetSpeedFactor();
		player.speedFactor *= sp;
	}
	
	public override void UpdateBehaviour() {
		if(activeState) {
			// Zeroing velocity every frame makes the dash speed exactly moveSpeed × speedFactor
			// instead of letting it build up.
			player.RigidBody.velocity = Vector3.zero;

			if(target != null) {
				moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1);
			} else {
				player.SetFall();
				return;
			}

			moveDir.Normalize();
			
			// Once attackStarted is set, the strike continues even if the target moves out of
			// range.
			if(attackStarted || (target.transform.position - player.transform.position).magnitude < distanceToHit) {
				attackStarted = true;
				player.RigidBody.velocity = Vector3.zero;
				attackTime += Time.deltaTime * player.speedFactor;

				// The trail appears after 1/8 of attackDuration and stops emitting at 1/2.
				if(attackTime > attackDuration / 8f && !currentTrail) {
					currentTrail = Instantiate(trail);
					currentTrail.transform.parent = trail.transform.parent;
					currentTrail.transform.position = trail.transform.position;
					currentTrail.transform.rotation = trail.transform.rotation;
					
					currentTrail.GetComponent<WeaponTrail>().StartTrail();
				} else if(attackTime > attackDuration / 2f && currentTrail) {
					currentTrail.GetComponent<WeaponTrail>().emit = false;
				}
			} else {
				player.RigidBody.velocity += moveDir * moveSpeed * player.speedFactor;
				attackTime = 0;
			}

			// With attackDuration 0.5, the strike happens when attackTime passes about 0.333
			// seconds, and doneAttack limits it to once.
			if(!doneAttack && attackTime > attackDuration / 1.5f) {
				doneAttack = true;

				// If the target is farther than 0.75 units, no damage is dealt, but the state
				// still changes. Damage includes player.damageBoost, which already contains dm,
				// and the hit point is midway between the two characters.
				if((target.transform.position - player.transform.position).magnitude < 0.75f) {
					CombatSystem.DoEnemyDamageWithPause(target, attack_Damage + player.damageBoost, CombatSystem.Hit_Strength.SCRATCH, attack_Type, moveDir, Level_Controller.player.transform.position + (target.transform.position - Level_Controller.player.transform.position) / 2f, true);
				}
	
				CharacterState toSet;
				if(CheckGround()) {
					toSet = nextGroundState;
				} else {
					toSet = nextAirState;
				}

				player.SetState(toSet);
			}
		}
	}

	public override void UpdateAnimation() {
		if(activeState) {
			if(attackTime == 0) {
				if(!player.model.GetComponent<Animation>().IsPlaying(animations[0].name)) {
					animationsSpeeds[0] = animationLoops;
					player.model_animation[animations[0].name].speed = animationsSpeeds[0] * player.speedFactor;
					// Dividing the crossfade time by speedFactor makes blends shorter when the
					// player is faster.
					player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1f / player.speedFactor));
				}
			} else {
				if(!player.model.GetComponent<Animation>().IsPlaying(animations[1].name)) {
					// A 1-second clip with attackDuration 0.5 gives speed 2. Scaling that by
					// speedFactor keeps the clip in step with attackTime.
					animationsSpeeds[1] = animations[1].length / attackDuration;
					player.model_animation[animations[1].name].speed = animationsSpeeds[1] * player.speedFactor;
					player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1f / player.speedFactor));
				}
			}
		}
	}

	public override void GroundCollision(Collision collision) {}
	public override void GroundCollisionStay(Collision collision) {}

	/// <summary>
	/// EndBehaviour reverses the boost and factor that SetBehaviour added.
	/// </summary>
	public override void EndBehaviour() {
		if(currentTrail) {
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}

		player.damageBoost -= dm;
		player.speedFactor /= sp;
	}
}
