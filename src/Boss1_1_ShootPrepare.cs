/*
 * Ranged attack that is valued only while the target is on camera and between the minimum and
 * maximum distance. It hands out a chain of Boss1_1_Shoot states, one per call, until it falls
 * back to recover.
 */
using UnityEngine;

public class Boss1_1_ShootPrepare : Enemy_AdvancedAttack {

	public float distanceToAttack = 12.0f, minimumDistanceToAttack = 5.0f;

	public Boss1_1_Shoot[] shots;
	public Enemy_AdvancedState recover;

	int index;

	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera() && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)<distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)>minimumDistanceToAttack)
			return Random.Range(0, standardValuation);
		return 0;
	}

	public override void SetAdvancedState ()
	{
		index = 0;
		nextState = GetNextState();
	}

	public EnemyState GetNextState(){
		// index starts at 0 and is raised before use, so shots[0] is never returned. With 3 shots,
		// calls return shots[1], then shots[2], then recover. If the target is closer than the
		// minimum, recover comes back early.
		if(index < shots.Length-1 && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)>minimumDistanceToAttack){
			index++;
			return shots[index];
		}
		return recover;
	}
}
