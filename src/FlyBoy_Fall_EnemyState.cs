/*
 * Prepares a fall: on entry it takes gravity as the up direction, targets the first Player-tagged
 * object and allows movement. Its valuation is fixed at -1.
 */
using UnityEngine;

public class FlyBoy_Fall_EnemyState : EnemyState
{
	public override void SetBehaviour ()
	{
		upDir = enemy.gravityVector;
		currentNormal = enemy.gravityVector;
		
		target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
		moveDir = transform.forward;
		enemy.canMove = true;
	}
	
	public override float ValueState()
	{
		return -1.0f;
	}
}
