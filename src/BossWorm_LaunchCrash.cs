/*
 * Crash state after a launch. It restores the running colliders, shakes the camera around the
 * player once on entry, then only sinks.
 */
using UnityEngine;

public class BossWorm_LaunchCrash : EnemyState {
	
	
	private BossWorm_Enemy boss;
	public EnemyState nextstate;
	public bool splashes=false;
	
	
	public override void SetBehaviour ()
	{
		WormSplashParticles.activeParticles=splashes;
		
		boss= enemy.GetComponent<BossWorm_Enemy>();

		boss.ActivateExternalColliders();
		
		Level_Controller.ShakeCam(1,Level_Controller.player.transform.position,0.2F);
	}
	
	public override void EndBehaviour ()
	{
		WormSplashParticles.activeParticles=false;
	}
	
	public override float ValueState ()
	{
		return 0;
	}
	
	
	public override void UpdateBehaviour ()
	{
		enemy.RigidBody.velocity=-Vector3.up;
		
	
		
	}
	
	public override void SetNextState ()
	{
	
		enemy.SetState(nextstate);
	}
	
	
}
