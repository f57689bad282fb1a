/*
 * Airborne light attack. It steers toward the target and moves along progress curves like the
 * other air states. While it runs, collisions between layers 9 and 10 are switched off. It also
 * makes a linked follow-up attack require recovery unless this attack lands a hit.
 */
using UnityEngine;
using System.Collections.Generic;
public class Katana_AirSoftAttack_State : Katana_StandardAttack_State 
{		
	public float randomAmmount = 1;
	public float enemyAirDelay = 0.2f;
	List<Enemy_SnapToPosition_Modifier> enemiesInAttack;
	
	public Vector3 enemyPosition;
	
	public bool hasToBeFirst;
	

	public Katana_StandardAttack_State nextAttackToTriggerIfHit;
	
	public override void SetAttack()
	{
		base.SetAttack();
		enemiesInAttack = new List<Enemy_SnapToPosition_Modifier>();
		// Turned back on in EndBehaviour, so the two calls must stay paired.
		Physics.IgnoreLayerCollision(9,10,true);
		
		if(nextAttackToTriggerIfHit)
			nextAttackToTriggerIfHit.needsRecover = true;
	}
	
	public override void UpdateMovement()
	{
		if(!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * duration)
		{
			CharacterState.player.SetFall();
		}
		
		if(target != null)
		{
			moveDir = Vector3.RotateTowards(moveDir,(target.transform.position - transform.position),maximumRotation *Time.deltaTime*CharacterState.player.speedFactor, 1f);
		}
		
		moveDir -= Vector3.Project(moveDir,CharacterState.player.currentNormal);
		moveDir.Normalize();
		
		CharacterState.player.RigidBody.velocity = moveDir*movementCurveHorizontal.Evaluate(currentTimeInOperation /duration) * movementSpeedHorizontal * CharacterState.player.speedFactor + CharacterState.player.currentNormal *movementCurveVertical.Evaluate(currentTimeInOperation /duration) * movementSpeedVertical * CharacterState.player.speedFactor;
	}
	
	public override void EndBehaviour()
	{
		Physics.IgnoreLayerCollision(9,10,false);
		// A target within targetDistance leaves moveDir pointing straight at it for whatever the
		// base end logic does next.
		if(target != null && Vector3.Distance(target.transform.position, transform.position) < targetDistance)
		{
			moveDir = target.transform.position - transform.position;
		}
		base.EndBehaviour();		
	}
	
	public override void AttackAfterHit(Enemy_CharacterController enemy)
	{
		if(this.nextAttackToTriggerIfHit)
			this.nextAttackToTriggerIfHit.needsRecover = false;
	}
}
