/*
 * Drives a jumping glove attack. It is offered when the player is between a quarter and a half of
 * the jump's horizontal reach. During the descent it damages the player on contact, and on landing
 * it moves to nextState and samples the ground normal again.
 */
using UnityEngine;

public class BigGrunt_GloveJump_AdvanceState : Enemy_AdvancedState
{
	
	public override float ValueState ()
	{
		if(enemy)
			if(!checkAgainstFalls || CheckGround())
				if(enemy.isInCamera() && Vector3.Distance(Level_Controller.player.transform.position, transform.position) < movementSpeedHorizontal*Mathf.Abs(duration)*0.5f && Vector3.Distance(Level_Controller.player.transform.position, transform.position) > movementSpeedHorizontal*Mathf.Abs(duration)*0.25f)
					return Random.Range(standardValuation/2, standardValuation);
				else
					return 0;
			else 
				return 0;
		else 
			return 0;
	}
	
	public override void PlayerCollision(Collision collision) {
		// Whether the jump is descending is read from the sign of the vertical curve at the
		// normalised time.
		if(movementCurveVertical.Evaluate(currentTimeInOperation / (Mathf.Abs(duration))) < 0 && attacks[0].CheckPlayerAtCollision (0)) {
			attacks[0].DoDamage(0);
		}
	}
	
	
	public override void GroundCollision(Collision collision) {
		if(movementCurveVertical.Evaluate(currentTimeInOperation / (Mathf.Abs(duration))) < 0) {
			if(attacks[0].CheckPlayerAtCollision (0)) {
				attacks[0].DoDamage(0);
			}
			enemy.SetState(nextState);
			// Reads the ground normal again using points one currentNormal behind and ahead of the
			// enemy position.
			currentNormal = GetGroundNormal(enemy.transform.position-currentNormal, enemy.transform.position+currentNormal);
		}
	}
	
	
	protected override void SetTarget ()
	{
		// The target stays null unless tracking; when tracking, pathfinding advances and targetDir
		// points at the level's target.
		target = null;
		if(isTracking) {
			enemy.EvaluatePathfinding(Time.deltaTime);
			target = Level_Controller.targetPos;
			if(target)
				targetDir = target.position - transform.position;
		}
	}
}
