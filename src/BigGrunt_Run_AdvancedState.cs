/*
 * A short tracking run. SetTarget clears the target and, only while isTracking is set, advances
 * pathfinding and aims at the level target. ValueState scores only when the ground check passes
 * (if checkAgainstFalls is set), the enemy is unobstructed and on camera, and the player is within
 * run reach.
 */
using UnityEngine;

public class BigGrunt_Run_AdvancedState : Enemy_AdvancedState {

	public float speed = 2.5f;
	public float runDuration = 1;

	protected override  void SetTarget(){
		
		target = null;
		if (isTracking) {

			enemy.EvaluatePathfinding(Time.deltaTime);
			target = Level_Controller.targetPos;
			if(target)
				targetDir = target.position - transform.position;
		}
	}

	public override float ValueState ()
	{
		if (enemy) {
			if(checkAgainstFalls && !CheckGround()){
				return 0f ;
			}
			if(enemy.IsUnobstructed () && enemy.isInCamera ()){
				// Reach is one run plus a margin, e.g. 2.5 × 1 + 1.5 = 4 units with the defaults.
				if(Vector3.Distance(Level_Controller.player.transform.position, transform.position) < speed*runDuration+1.5)
				return Random.Range (standardValuation / 2, standardValuation);
			}
			return 0f;
		}
		return 0f;
	}
}
