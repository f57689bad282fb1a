/*
 * A homing weapon attack that picks a direction and an enemy when set, then drives the player
 * along that direction while turning the model to face it. SetTarget sets moveDir first, from
 * stick input and from enemies found in range. UpdateMovement then turns moveDir into a rigidbody
 * velocity each step and derives upDir. LateUpdateDraw uses moveDir and upDir to blend the model's
 * rotation, keeping previousRot between frames. Landing hands control to fall recovery, and
 * touching an enemy deals damage through the first attack slot.
 */
using System;
using UnityEngine;

public class AdvancedHomingAttack : AdvancedWeaponAttack
{
	private float directionIntSpeed = 10;

	public override void UpdateMovement()
	{
		// Falls out early only when airborne, allowed to fall, and past the cancel fraction of the
		// duration; e.g. cancelPoint 0.6 and duration 1 means after 0.6 s.
		if(!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * duration)
		{
			CharacterState.player.SetFall();
		}

		moveDir.Normalize();
        // upDir feeds LookRotation in LateUpdateDraw, so it must stay non-zero after normalising.
        Vector3 projection = CharacterState.player.currentNormal - Vector3.Project(moveDir, CharacterState.player.currentNormal);
        upDir = projection.normalized;
        CharacterState.player.RigidBody.velocity = Vector3.zero;

		// Both curves are sampled at the elapsed fraction of the duration, so at half-time they
		// are read at 0.5. The horizontal part runs along moveDir and the vertical part along the
		// surface normal, each scaled by speedFactor.
		CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / duration) * movementSpeedHorizontal * CharacterState.player.speedFactor + CharacterState.player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / duration) * movementSpeedVertical * CharacterState.player.speedFactor;
	}

	public override void LateUpdateDraw()
	{
		CharacterState.player.model.transform.position = CharacterState.player.transform.position + CharacterState.player.transform.up * verticalOffset;
		Vector3 previousDir = CharacterState.player.transform.forward;
		Vector3 previousUp = CharacterState.player.transform.up;
        // Blend factor is deltaTime × speedFactor × directionIntSpeed: at 60 fps and speedFactor 1
        // that is about 0.17, so each frame the model covers about a sixth of the remaining turn.
        CharacterState.player.model.transform.rotation = Quaternion.Slerp(previousRot, Quaternion.LookRotation(moveDir, upDir), Time.deltaTime * CharacterState.player.speedFactor * directionIntSpeed);
        previousRot = CharacterState.player.model.transform.rotation;
	}

	protected override void SetTarget()
	{
		target = null;
		bool usesInput = false;

		// With live input, moveDir becomes the stick direction. Without it, moveDir keeps its
		// previous value and the search below measures angles from that.
		if(checksInput)
		{
			Vector3 inputDir = GameInput.GetAxisInput(CharacterState.player.currentNormal);

			if(inputDir.magnitude > GameInput.comboDeadZone)
			{
				moveDir = inputDir;
				moveDir.Normalize();

				usesInput = true;
			}
		}

		if(autoTracks)
		{
	        Collider[] colliders = Physics.OverlapSphere(CharacterState.player.transform.position, targetDistance, (int)CharacterState.player.enemy_LayerMask);
	        float angle = targetAngle;
			float distance = targetDistance * 2;

			// With no stick input the search cone is twice as wide; targetAngle 30 gives 60°.
			if(!usesInput)
			{
				angle = targetAngle * 2;
			}

	        foreach (Collider collider in colliders)
	        {
	        	float enemAngle = Vector3.Angle(collider.transform.position - transform.position, moveDir);
	        	float enemDis = Vector3.Distance(collider.transform.position, transform.position);

	        	if(usesInput)
	        	{
		        	// With input, the chosen enemy is the one closest in angle to moveDir, and
		        	// angle shrinks as better matches are found.
		        	if(enemAngle < angle && collider.gameObject.GetComponent<Enemy_CharacterController>())
		        	{
		        		angle = enemAngle;
		        		target = collider.gameObject.GetComponent<Enemy_CharacterController>();
		        	}
	            }
	            else if(enemDis <= distance && enemAngle < angle && collider.gameObject.GetComponent<Enemy_CharacterController>())
	            {
	            	distance = enemDis;
		        	target = collider.gameObject.GetComponent<Enemy_CharacterController>();
	            }
	        }

	        if(target != null)
	        {
	        	// Adds half the target's up vector so the attack aims above the enemy's pivot.
	        	moveDir = target.transform.position - transform.position + target.transform.up/2;
	        	moveDir.Normalize();
	        }
	        else
	        {
	        	// With no enemy found, the attack heads straight against gravity.
	        	moveDir = -CharacterState.player.gravityVector;
	        }
	    }
	}

	public override void GroundCollision(Collision collision)
    {
    	if(CheckGround())
        {
            CharacterState.player.SetFallRecovery();
        }
    }

    public override void EnemyCollision(Collision collision)
    {
    	// Only attack slot 0 is checked and damaged.
    	if(attacks[0].CheckEnemyAtCollision(0))
        {
        	attacks[0].DoDamage(0);
        }
    }
}
