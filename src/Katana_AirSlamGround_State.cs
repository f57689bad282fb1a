/*
 * Slam from the air toward the ground. Each movement frame, the player's normal is forced to the
 * gravity vector, so the horizontal part of the velocity stays perpendicular to gravity and the
 * vertical curve acts along it. Touching ground switches to groundState. Being stuck in contact
 * without ground also switches to groundState, once the slam is past 35% of its duration. Enemy
 * contact damages through the first attack after timeAttackCheck.
 */
using UnityEngine;

public class Katana_AirSlamGround_State : Katana_StandardAttack_State 
{
	public CharacterState groundState;
	/// <summary>
	/// Compared directly with currentTimeInOperation, so it is in the same time units, not a
	/// fraction.
	/// </summary>
	public float timeAttackCheck = 0.25f;
	
	bool inGround;
	
	public override void SetAttack()
	{
		base.SetAttack();
		this.inGround = false;
	}
	
	
	public override void UpdateMovement()
	{
		CharacterState.player.currentNormal = CharacterState.player.gravityVector;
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
	
	
	public override void GroundCollision(Collision collision)
	{
		if(CheckGround())
		{
			this.inGround = true;
			this.upDir = CharacterState.player.gravityVector;
			CharacterState.player.currentNormal = CharacterState.player.gravityVector;
			CharacterState.player.SetState(groundState);
		}
	}
	
	/// <summary>
	/// Position from the previous contact frame that had no ground. It is used to detect that the
	/// player is not moving.
	/// </summary>
	private Vector3 previousPos = Vector3.zero;
	
	public override void GroundCollisionStay(Collision collision)
	{
		if(CheckGround())
		{
			this.inGround = true;
			this.upDir = CharacterState.player.gravityVector;
			CharacterState.player.currentNormal = CharacterState.player.gravityVector;
			CharacterState.player.SetState(groundState);
		}
		else
		{
			// Fallback for contact without ground, for example on a ledge. With a 1-second
			// duration, if the player moves less than 0.05 between frames after 0.35 seconds, the
			// slam ends.
			if(currentTimeInOperation > duration*0.35f && Vector3.Distance(previousPos,transform.position) < 0.05f)
			{
				CharacterState.player.SetState(groundState);
			}
			previousPos = transform.position;	
		}
	}
	
	public override void EnemyCollision(Collision collision)
	{
		if(currentTimeInOperation > timeAttackCheck)
		{
			// Only the first attack entry is checked and damaged on contact.
			if(attacks[0].CheckEnemyAtCollision(0))
				attacks[0].DoDamage(0);
		}
	}
}
