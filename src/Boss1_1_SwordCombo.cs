/*
 * Melee attack valued only with the target on camera and between 3 and 7 units by default. The
 * random value is capped by nextState's standardValuation when nextState is set.
 */
using UnityEngine;

public class Boss1_1_SwordCombo : Enemy_AdvancedAttack {

	public float distanceToAttack = 7.0f, minimumDistanceToAttack = 3.0f;

	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera() && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)<distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)>minimumDistanceToAttack){
			if(nextState)
				return Random.Range(0, nextState.standardValuation);
			return Random.Range(0, standardValuation);
		}
		return 0;
	}
}
