/*
 * A dagger attack that rotates toward a target, can lunge to it within a time window, and adds a
 * backstab bonus when the hit lands from behind. SetAttack records the start position, applies the
 * weapon modifiers and picks a target. UpdateMovement then steers or jumps. During a lunge the
 * player is untargetable until EndAttack.
 */
using System;
using UnityEngine;

public class AdvancedDaggerAttack : AdvancedWeaponAttack
{
	public ParticleSystem backstabParticles;
	public bool jump;
	[SerializeField] private bool backstab;
	private Vector3 originalPos;
	public float jumpTime = 0.5f;
	public float prejumpTime = 0.1f;
	[SerializeField] private float jumpToDistance = 0.5f;

	public override void SetAttack()
	{
		originalPos = CharacterState.player.transform.position;
		base.SetAttack();
		SetTarget();
	}

	public override int AttackHit(Enemy_CharacterController enemy)
	{
		int hit = base.AttackHit(enemy);

		// An angle above 135° means the player is within 45° of directly behind the enemy.
		if (Vector3.Angle(CharacterState.player.transform.position - enemy.transform.position, enemy.transform.forward) > 135)
		{
			// Simulate with restart set resets the particles before Play starts them.
			backstabParticles.Simulate(0.0005f, true);
			backstabParticles.Play();
			Player_Attack.isBackstabHit = true;
			return statePart.AttackHit(enemy) + GetComponent<Dagger_Controller>().GetBackStabBoost();
		}

		return statePart.AttackHit(enemy);
	}

	public override void UpdateMovement()
	{
		if(!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * duration)
		{
			CharacterState.player.SetFall();
		}

		if(target != null)
		{
			// RotateTowards limits the turn to maximumRotation × deltaTime × speedFactor radians
			// per step.
			moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation  * Time.deltaTime * CharacterState.player.speedFactor, 1);
		}

		// Removes the normal component so the dagger moves only along the surface plane.
		moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
		moveDir.Normalize();

		CharacterState.player.RigidBody.velocity = Vector3.zero;

		// The lunge window covers the elapsed fractions between prejumpTime and jumpTime (0.1 to
		// 0.5 by default), and only applies while the target is alive.
		if(jump && currentTimeInOperation/duration <= jumpTime && currentTimeInOperation/duration >= prejumpTime && target && target.IsAlive)
		{
			SetTarget();

			if(target)
			{
				Vector3 jumpDir = target.transform.position - transform.position;

				if(!backstab)
				{
					// A plain lunge stops jumpToDistance short of the target along the line to it;
					// a backstab lunge lands that far behind the target.
					jumpDir -= jumpDir.normalized * jumpToDistance;
				}
				else
				{
					jumpDir += -target.transform.forward * jumpToDistance;
				}

				// Dividing by fixedDeltaTime and 2 closes half the remaining gap per physics step
				// at full factor. With duration 1, time 0.1 and fixedDeltaTime 0.02, the velocity
				// is jumpDir × 25.
				Vector3 moveVelocity = (jumpDir) * (1 - (currentTimeInOperation - prejumpTime)/duration/jumpTime)/Time.fixedDeltaTime/2;

				moveVelocity -= Vector3.Project(moveVelocity, CharacterState.player.currentNormal);
				CharacterState.player.RigidBody.velocity = moveVelocity;
				CharacterState.player.untargetable = true;
			}
		}
		else
		{
			CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / duration) * movementSpeedHorizontal * CharacterState.player.speedFactor;
		}

		// The vertical curve is added in both the lunge and the normal branch.
		CharacterState.player.RigidBody.velocity += CharacterState.player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / duration) * movementSpeedVertical * CharacterState.player.speedFactor;

		if(goesIntoFall)
		{
			CharacterState.player.RigidBody.velocity -= CharacterState.player.currentNormal * downwardsSpeed;
		}
	}

	public override void EndAttack()
	{
		base.EndAttack();
		CharacterState.player.untargetable = false;
	}
}
