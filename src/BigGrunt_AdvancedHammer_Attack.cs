/*
 * Scores the hammer attack for state selection. The score is a random value from half to all of
 * standardValuation when the enemy is on camera, stands on ground (if checkAgainstFalls is set)
 * and can reach the player; otherwise it is zero.
 */
using UnityEngine;

public class BigGrunt_AdvancedHammer_Attack : Enemy_AdvancedState
{
	
	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera() && (!checkAgainstFalls || CheckGround())) {
			bool frontPlayer =false;
			// Any attack whose reach check succeeds counts.
			foreach(EnemyAttack attack in attacks) {
				frontPlayer |= attack.CheckPlayerAtCollision();
			}
			if(frontPlayer)
				return Random.Range(standardValuation/2, standardValuation);
			else
				return 0;
		} else 
			return 0;
	}
	
	
}
