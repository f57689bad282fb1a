/*
 * Spawn state that plays its first animation at normal speed for the animation's length, with
 * collisions off, splashes on and speedFactor forced to 1. The saved factor is restored when the
 * state ends.
 */
using UnityEngine;

public class BossWorm_Spawn : Enemy_AdvancedState {

	
	private float originalspeefactor;
	
	
	
	private BossWorm_Enemy boss;
	public override void SetAdvancedState ()
	{
		boss= enemy.GetComponent<BossWorm_Enemy>();
		boss.DeActivateAllColliders();
		
		duration= animations[0].length;
		animationsSpeeds[0]=1;
		
		originalspeefactor= enemy.speedFactor;
		enemy.speedFactor=1;
		WormSplashParticles.activeParticles=true;
		base.SetAdvancedState();
	}
	
	public override void EndAdvanceState ()
	{
		WormSplashParticles.activeParticles=false;
		enemy.speedFactor= originalspeefactor;
		base.EndAdvanceState ();
	}
	public override void UpdateMovement ()
	{
		

		base.UpdateMovement();
		
	}
}
