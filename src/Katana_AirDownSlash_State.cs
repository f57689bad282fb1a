/*
 * Airborne downward slash. The player steers toward any target, and the horizontal and vertical
 * speed curves are scaled by progress. Each airborne, interruptible, non-invulnerable enemy that
 * is hit gets a snap-to-position modifier pinned relative to the ground under the player.
 */
using UnityEngine;
using System.Collections.Generic;
public class Katana_AirDownSlash_State : Katana_StandardAttack_State 
{
	List<Enemy_SnapToPosition_Modifier> enemiesInAttack;
	
	public override void SetAttack()
	{
		base.SetAttack();
		enemiesInAttack = new List<Enemy_SnapToPosition_Modifier>();
		// Marks this attack as needing a recovery afterwards.
		needsRecover = true;
	}
	
	public override void UpdateMovement()
	{
		// Once past the cancel point while ungrounded, the player drops into the fall state if
		// goesIntoFall is set.
		if(!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * duration)
		{
			CharacterState.player.SetFall();
		}
		
		if(target != null)
		{
			// Rotates toward the direction to the target.
			moveDir = Vector3.RotateTowards(moveDir,(target.transform.position - transform.position),maximumRotation *Time.deltaTime*CharacterState.player.speedFactor, 1f);
		}
		
		// The flattening here is against world up, not currentNormal, so moveDir stays level in
		// world space before it is normalized.
		moveDir -= Vector3.Project(moveDir,Vector3.up);
		moveDir.Normalize();
		
		CharacterState.player.RigidBody.velocity = moveDir*movementCurveHorizontal.Evaluate(currentTimeInOperation /duration) * movementSpeedHorizontal * CharacterState.player.speedFactor + CharacterState.player.currentNormal *movementCurveVertical.Evaluate(currentTimeInOperation /duration) * movementSpeedVertical * CharacterState.player.speedFactor;
	}
	
	public override int AttackHit(Enemy_CharacterController enemy)
	{
		RaycastHit hit;
		// Casts down along the player's negative normal. The snap target is only set when ground
		// lies within 5 units.
		Ray myRay = new Ray(transform.position,-CharacterState.player.currentNormal);
		
		if (Physics.Raycast(myRay, out hit,5.0f, CharacterState.player.groundLayerMask.value))
		{		
			if(enemy.interruptible && !enemy.invulnerable && !enemy.currentState.CheckGround())
			{
				if(enemy.GetComponent<Enemy_SnapToPosition_Modifier>())
				{
					// Snap time is half the time left until the cancel point, plus 0.5. With
					// duration 1, cancelPoint 0.6 and current time 0.2: (0.6 - 0.2) / 2 + 0.5 =
					// 0.7.
					enemy.GetComponent<Enemy_SnapToPosition_Modifier>().Set(((float) duration*cancelPoint - currentTimeInOperation)/2f + 0.5f);
					enemy.GetComponent<Enemy_SnapToPosition_Modifier>().InitializeModifier(enemy);
					
			
					if(!enemiesInAttack.Contains(enemy.GetComponent<Enemy_SnapToPosition_Modifier>()))
					{
						enemiesInAttack.Add(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
					}
				
					// The enemy is placed four units beyond the ground hit point along the ray
					// direction, with the player's normal as its up.
					enemy.GetComponent<Enemy_SnapToPosition_Modifier>().position = hit.point + myRay.direction*4.0f;
					enemy.GetComponent<Enemy_SnapToPosition_Modifier>().upDirection = CharacterState.player.currentNormal;
				}
				else{
					// First hit on this enemy: the component is added, then registered through
					// AddModifier, instead of being re-initialized as in the branch above.
					enemy.gameObject.AddComponent<Enemy_SnapToPosition_Modifier>();
					enemy.GetComponent<Enemy_SnapToPosition_Modifier>().Set(((float) duration*cancelPoint - currentTimeInOperation)/2f + 0.5f);
					enemy.AddModifier(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
					
					if(!enemiesInAttack.Contains(enemy.GetComponent<Enemy_SnapToPosition_Modifier>()))
					{
						enemiesInAttack.Add(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
					}
					
					enemy.GetComponent<Enemy_SnapToPosition_Modifier>().position = hit.point + myRay.direction*4.0f;
					enemy.GetComponent<Enemy_SnapToPosition_Modifier>().upDirection = CharacterState.player.currentNormal;
				}
				
			}
		}
		
		// Normal hit handling always runs, whether or not a snap was applied.
		return statePart.AttackHit(enemy);
	}
}
