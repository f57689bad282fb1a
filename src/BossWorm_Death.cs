/*
 * Death state that zeroes health, records the death position in a shared static, sinks at five
 * units per second and re-enters itself.
 */
using UnityEngine;

public class BossWorm_Death : EnemyState {
	
	private BossWorm_Enemy boss;
	public static Vector3 deathWormPos;
	public override void SetBehaviour ()
	{
		WormSplashParticles.activeParticles=false;
		boss= enemy.GetComponent<BossWorm_Enemy>();
		boss.ActivateExternalColliders();
		boss.currentHealth=0;
		deathWormPos= enemy.transform.position;
	}
	
	public override void EndBehaviour ()
	{
	
		WormSplashParticles.activeParticles=false;
		// Clearing the saved camera stops BossWorm_Spin from restoring it later.
		BossWorm_Prepare.lastCameraState=null;
	}
	
	public override float ValueState ()
	{
		return 0F;
	}
	
	
	public override void UpdateBehaviour ()
	{
		enemy.RigidBody.velocity=-Vector3.up*5F;
	}
	public override void SetNextState ()
	{
		enemy.SetState(this);
	}
}
