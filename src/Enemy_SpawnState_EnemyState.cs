/*
 * While an enemy is in this spawn state, ground detection is off and the enemy faces its parent's
 * forward with world-up normals. On exit, the saved ground mask is restored and the gravity choice
 * is applied.
 */
using UnityEngine;

public class Enemy_SpawnState_EnemyState : EnemyState {
	private LayerMask groundMask;
	public bool usesGravity = true;

	public override void UpdateBehaviour () 
	{
		if(enemy.transform.parent) moveDir = enemy.transform.parent.forward;
		currentNormal = Vector3.up;
		upDir = Vector3.up;
	}
	
	public override void SetBehaviour () {
		groundMask = enemy.groundLayerMask;
		// Saved first so that EndBehaviour can restore the original mask.
		enemy.groundLayerMask = 0;
	}

	public override void EndBehaviour () {
		enemy.groundLayerMask = groundMask;
		enemy.RigidBody.useGravity = usesGravity;
	}
}
