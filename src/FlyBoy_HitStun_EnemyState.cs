/*
 * Holds the enemy in place during hit stun by setting its velocity to zero on each update while
 * the state is active. On entry it targets the first Player-tagged object, and its valuation is
 * fixed at 0.
 */
using UnityEngine;

public class FlyBoy_HitStun_EnemyState : EnemyState
{
	public override void SetBehaviour ()
	{
		upDir = enemy.gravityVector;
		
		target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
		moveDir = transform.forward;
	}
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{
		enemy.RigidBody.velocity = Vector3.zero;
		}
	}
	
	public override float ValueState ()
	{
		return 0;
	}
	
	public override void EndBehaviour()
	{
	}
}
