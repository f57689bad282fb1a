/*
 * Falling state that returns the worm to a ground state on landing, with blockers off while it
 * falls and restored on exit. A new contact lands only while the vertical curve is descending,
 * after 0.15 s and when a thin ground check passes; a fast descent then chooses hitGroundState,
 * and a slower one chooses walk. An ongoing walkable contact switches to walk without those
 * checks.
 */
using UnityEngine;

public class Worm_FallState : Enemy_AdvancedState {

	public EnemyState hitGroundState;

	public float speedHitGround;

	public override void SetAdvancedState() {
		
		DeActivateBlockers();
		
	}
	
	public override void EndAdvanceState() {
		
		ActivateBlockers();	
		
	}

	public override void GroundCollision(Collision collision){
		
			
		
		if (movementCurveVertical.Evaluate(currentTimeInOperation / Mathf.Abs(duration)) * movementSpeedVertical < 0 && currentTimeInOperation > .15f &&CheckGroundThin()) {

		foreach (ContactPoint contact in collision.contacts){
			
			
			Vector3 normalToCheck = GetGroundNormal(contact.point, transform.position + transform.up / 2);
				
			if (Vector3.Angle(normalToCheck, enemy.gravityVector) <= maxSlope) {
					
				currentNormal = normalToCheck;		
				
				// For example, with speedHitGround 8 a sampled vertical speed of -10 picks
				// hitGroundState and -5 walks.
				if (movementCurveVertical.Evaluate(currentTimeInOperation / Mathf.Abs(duration)) * movementSpeedVertical < -speedHitGround) {

					enemy.SetState(hitGroundState);
						
				}
				else {
					enemy.SetWalk();
				}
					
				}
			
			}
			
		}
		
		
		
	}

	public override void GroundCollisionStay(Collision collision){
		
		foreach (ContactPoint contact in collision.contacts){
				
		Vector3 normalToCheck = GetGroundNormal(contact.point, transform.position + transform.up / 2);
			
			
		if (Vector3.Angle(normalToCheck, enemy.gravityVector) <= maxSlope) {

				currentNormal = normalToCheck;
						
				enemy.SetWalk();
				
		}
			
		}
		
	}

}
