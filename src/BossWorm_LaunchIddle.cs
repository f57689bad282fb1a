/*
 * Vulnerable pause after a launch. It exposes the broken pieces and enables a camera trigger while
 * active, and plays a warning clip before a second one. On leaving, it releases the camera trigger
 * before disabling it.
 */
using UnityEngine;

public class BossWorm_LaunchIddle : EnemyState {

	private BossWorm_Enemy boss;
	public EnemyState nextstate;
	public bool splashes=false;
	
	public Collider cameraTrigger;
	
	public float warningTime=0.8F;
	
	public override void SetBehaviour ()
	{
		WormSplashParticles.activeParticles=splashes;
		
		boss= enemy.GetComponent<BossWorm_Enemy>();
		boss.DeActivateExternalColliders();
		
		cameraTrigger.enabled=true;
		
		
		
		
	}
	
	public override void EndBehaviour ()
	{
		WormSplashParticles.activeParticles=false;
		cameraTrigger.GetComponent<CameraTrigger_GoToPrevious>().Release();
		cameraTrigger.enabled=false;
		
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
	
	public override void UpdateAnimation ()
	{
		
		// warningTime is a fraction of duration: with 0.8 and a 5-second duration, the first clip
		// plays for 4 seconds, then the second.
		if(	(currentTimeInOperation/duration )< warningTime && !enemy.model_animation.IsPlaying(animations[0].name))
			enemy.model_animation.CrossFade(animations[0].name);
		else if((currentTimeInOperation/duration )> warningTime && !enemy.model_animation.IsPlaying(animations[1].name))
			enemy.model_animation.CrossFade(animations[1].name);
	
		
	}
	

	
	
}
