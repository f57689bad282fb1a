/*
 * A ranged attack offered when the player is on camera within a distance band. During the attack
 * it spins the listed transforms up to 180 degrees about their local Y, then back. EndAdvanceState
 * resets them to zero.
 */
using UnityEngine;

public class SmallBot_DistanceAttack_State : Enemy_AdvancedAttack {

	public float distanceToAttack = 7;
	public float minimumDistanceToAttack = 3;

	public Transform[] toInverse;
	public Vector2 inverseThresholds;

	public override float ValueState() {
		// Both bounds are strict: with the defaults, the distance must be greater than 3 and less
		// than 7.
		if(enemy.isInCamera() && Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) < distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) > minimumDistanceToAttack) {
			// If a nextState is linked, its standardValuation sets the upper bound of the random
			// score.
			if(nextState)
				return Random.Range(0,nextState.standardValuation);
			return Random.Range(0,standardValuation);
		}
		return 0;
	}

	public override void UpdateBehaviour() {
		base.UpdateBehaviour();
		float f = 1;
		// With thresholds (0.2, 0.8), progress 0.1 gives f 0.5. Progress 0.9 gives 1-0.1/0.8,
		// which is 0.875.
		if(currentTimeInOperation/duration < inverseThresholds.x) f = (currentTimeInOperation/duration)/inverseThresholds.x;
		else if(currentTimeInOperation/duration > inverseThresholds.y) f = 1-(currentTimeInOperation/duration-inverseThresholds.y)/inverseThresholds.y;
		f = Mathf.Clamp01(f);
		foreach(Transform t in toInverse) {
			// f 1 turns each transform 180 degrees about its local Y.
			t.localEulerAngles = new Vector3(0,180*f,0);
		}
	}

	public override void EndAdvanceState() {
		foreach(Transform t in toInverse) {
			t.localEulerAngles = new Vector3(0,0,0);
		}
	}
}
