/*
 * Worm attack state that restores the running colliders and sets splashes on entry. While active
 * it sinks slowly, turns its move direction toward the target during the early part of its
 * duration, and damages the player on contact.
 */
using UnityEngine;

public class BossWorm_Attack : EnemyState {
	public EnemyState nextstate;
	public float distance=5;
	public float targettingRotationSpeed= 3;


	private BossWorm_Enemy boss;
	public bool splashes = false;
	public bool damagePlayer = true;
	public float trackingPoint= 0; //% of time

	public override void SetBehaviour ()
	{
		WormSplashParticles.activeParticles=splashes;
		
		boss= enemy.GetComponent<BossWorm_Enemy>();

		boss.ActivateExternalColliders();
		
	}
	
	public override void EndBehaviour ()
	{
	
		WormSplashParticles.activeParticles=false;
	}

	public override float ValueState ()
	{
		return Random.Range(0,standardValuation);
	}
	
	
	public override void UpdateBehaviour ()
	{
		enemy.RigidBody.velocity=-Vector3.up;
		
		
		
		// Steering happens only while the elapsed fraction is below trackingPoint. With
		// trackingPoint 0.4 and duration 5, tracking stops after 2 seconds, and 0 disables it.
		if( (currentTimeInOperation/duration)<trackingPoint)
			moveDir= Vector3.RotateTowards(moveDir,Level_Controller.targetPos.position-enemy.transform.position,targettingRotationSpeed*Time.deltaTime*enemy.speedFactor,1);
		
	}
	public override void PlayerCollision (Collision collision)
	{
		if(damagePlayer)
			boss.DamagePlayer(collision);
	}
	
	
	
	public override void SetNextState ()
	{
		if(nextstate!=null)
		enemy.SetState(nextstate);
		else
		enemy.SetWalk();
	}
	
	
}
