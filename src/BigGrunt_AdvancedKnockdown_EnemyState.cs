/*
 * Runs the airborne part of a knockdown with blockers turned off. When the enemy touches ground on
 * the way down, it moves either to a hard-landing state or back to walking, depending on how fast
 * it was falling. GroundCollision and GroundCollisionStay apply the same test, so a landing is
 * caught on the first frame of contact or on any later frame.
 */
using UnityEngine;

public class BigGrunt_AdvancedKnockdown_EnemyState : Enemy_AdvancedState
{
	public EnemyState hitGroundState;
	public float speedHitGround;
	public override void SetAdvancedState ()
	{
		DeActivateBlockers();
		
	}
	
	public override void EndAdvanceState ()
	{
		ActivateBlockers();
	}
	
	public override void GroundCollision(Collision collision) {
		// A landing counts only while the vertical curve times movementSpeedVertical is negative
		// (falling), after currentTimeInOperation passes 0.15, and when CheckGroundThin succeeds.
		if(movementCurveVertical.Evaluate (currentTimeInOperation/(Mathf.Abs(duration)))*movementSpeedVertical < 0 && currentTimeInOperation > 0.15f && CheckGroundThin())

			foreach(ContactPoint contact in collision.contacts) {
				Vector3 normal = GetGroundNormal(contact.point, transform.position+transform.up/2);
				// Only contacts whose normal lies within maxSlope degrees of enemy.gravityVector
				// are treated as ground.
				if(Vector3.Angle(normal, enemy.gravityVector) <= maxSlope) {
					currentNormal = normal;
					// Falling faster than speedHitGround goes to hitGroundState: a vertical value
					// of -8 with speedHitGround 5 qualifies. Slower landings return to walking.
					if(movementCurveVertical.Evaluate (currentTimeInOperation/(Mathf.Abs(duration)))*movementSpeedVertical < -speedHitGround) {
						enemy.SetState(hitGroundState);
					} else {
						enemy.SetWalk();
					}
				}
			}
	}
	
	public override void GroundCollisionStay(Collision collision) {
		if(movementCurveVertical.Evaluate (currentTimeInOperation/(Mathf.Abs(duration)))*movementSpeedVertical < 0 && currentTimeInOperation > 0.15f && CheckGroundThin())
			foreach(ContactPoint contact in collision.contacts) {
				Vector3 normal = GetGroundNormal(contact.point, transform.position+transform.up/2);
				if(Vector3.Angle(normal, enemy.gravityVector) <= maxSlope) {
					currentNormal = normal;
					if(movementCurveVertical.Evaluate (currentTimeInOperation/(Mathf.Abs(duration)))*movementSpeedVertical < -speedHitGround) {
						enemy.SetState(hitGroundState);
					} else {
						enemy.SetWalk();
					}
				}
			}
	}
}
