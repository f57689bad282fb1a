/*
 * Holds a stunned enemy in place: blockers turn off on entry and back on at the end, and each
 * active update zeroes the rigidbody velocity.
 */
using UnityEngine;

public class NimbleBoy_HitStun_EnemyState : EnemyState {

	public NimbleBoy_HitStun_EnemyState()
	{

	}
	
	public override void AwakeBehaviour()
	{
	}
	
	public override void SetBehaviour()
	{
		DeActivateBlockers();
		
		upDir = enemy.gravityVector;
		moveDir = transform.forward;
	}
	
	public override void UpdateBehaviour()
	{
		if(activeState)
		{
			enemy.RigidBody.velocity = Vector3.zero;
		}
	}
	
	public override float ValueState()
	{
		return 0;
	}
	
	public override void EndBehaviour()
	{
		ActivateBlockers();
	}
	
}
