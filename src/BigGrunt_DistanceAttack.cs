/*
 * Scores a ranged attack when Combat_Director allows one, the attack cooldown has passed, and the
 * target is between minimumDistanceToAttack and distanceToAttack away. Entering the state reports
 * the attack to the director.
 */
using UnityEngine;

public class BigGrunt_DistanceAttack : Enemy_AdvancedAttack
{
	public float distanceToAttack = 7;
	public float minimumDistanceToAttack = 3;
	public float timeAttackLasts = 4;

	
	
	public override void SetBehaviour ()
	{
		// Registers timeAttackLasts with the director and resets the cooldown only when a next
		// state is set, before the base setup runs.
		if(nextState){
			Combat_Director.AttackBegan(timeAttackLasts);
			enemy.attackTimer = 0;
		}
		base.SetBehaviour ();
	}
	
	
	
	public override float ValueState ()
	{
		if(Combat_Director.CanBeginAttack() && enemy.isInCamera() && enemy.attackTimer > enemy.timeBetweenAttacks && Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) < distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) > minimumDistanceToAttack)
			return Random.Range(0, standardValuation);
		else
			return 0;
	}
}
