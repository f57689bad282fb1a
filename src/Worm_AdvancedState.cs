/*
 * Attack state weighted randomly when the worm is on camera and between minimumDistanceToAttack
 * and distanceToAttack (3 to 7 units by default) from the level target, and weighted 0 otherwise.
 */
using UnityEngine;

public class Worm_AdvancedState : Enemy_AdvancedAttack {

	public float distanceToAttack = 7f;
	public float minimumDistanceToAttack = 3f;


	public override void SetBehaviour(){
		
		if (nextState) {
			Combat_Director.AttackBegan(2f);
			enemy.attackTimer = 0;
		}
		
		base.SetBehaviour();
		
	}

	public override float ValueState(){
		
		
		if (enemy.isInCamera() && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position) < distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position) > minimumDistanceToAttack) {

		
			if (nextState) {
				// When a follow-up state exists, its standardValuation is the ceiling of the
				// random roll.
				return Random.Range (0, nextState.standardValuation);

			}
		
		return Random.Range (0, standardValuation);
		
		}
		
		
		
		return 0;
	}

}
