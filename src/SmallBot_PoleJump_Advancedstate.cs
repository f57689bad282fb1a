/*
 * A pole-vault attack offered within a distance band of the player. It switches to hitGroundState
 * when the bot touches walkable ground during the descending part of the jump. The entry and stay
 * collision callbacks use the same landing test, so landing is caught on first contact or while
 * contact lasts.
 */
using UnityEngine;

public class SmallBot_PoleJump_Advancedstate : Enemy_AdvancedAttack {
	
	public float distanceToAttack = 7;
	public float minimumDistanceToAttack = 3; 
	public EnemyState hitGroundState;
	public float jumpPoint = 0.6f;
	
	public override float ValueState() {
		// The score is random between 0 and standardValuation, so the attack competes unevenly
		// with the other states.
		if(enemy.isInCamera() && Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) < distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) > minimumDistanceToAttack) {
			return Random.Range(0,standardValuation);
		}
		return 0;
	}
	
	public override void GroundCollision(Collision collision) {
		// Landing requires progress past jumpPoint, a negative vertical curve value times
		// movementSpeedVertical, more than 0.15 s elapsed, and a thin ground check. With duration
		// 2 and jumpPoint 0.6, that means after 1.2 s.
		if(currentTimeInOperation/duration > jumpPoint && movementCurveVertical.Evaluate (currentTimeInOperation/Mathf.Abs(duration))*movementSpeedVertical < 0 && currentTimeInOperation > .15f && CheckGroundThin()) {
			foreach (ContactPoint contact in collision.contacts) {
				// Samples the ground normal from a point half a unit up the bot's transform.
				Vector3 hitNormal = GetGroundNormal(contact.point, transform.position + transform.up/2);
				// A contact counts only if its normal is within maxSlope of gravityVector.
				if (Vector3.Angle (hitNormal, enemy.gravityVector) <= maxSlope) {
					currentNormal = hitNormal;
					enemy.SetState(hitGroundState);
				}
			}
		}
	}
	
	public override void GroundCollisionStay(Collision collision) {
		// Repeats the entry test so that contact starting before the landing window still counts
		// later.
		if(currentTimeInOperation/duration > jumpPoint && movementCurveVertical.Evaluate (currentTimeInOperation/Mathf.Abs(duration))*movementSpeedVertical < 0 && currentTimeInOperation > .15f && CheckGroundThin()) {
			foreach (ContactPoint contact in collision.contacts) {
				Vector3 hitNormal = GetGroundNormal(contact.point, transform.position + transform.up/2);
				if (Vector3.Angle (hitNormal, enemy.gravityVector) <= maxSlope) {
					currentNormal = hitNormal;
					enemy.SetState(hitGroundState);
				}
			}
		}
	}
}
