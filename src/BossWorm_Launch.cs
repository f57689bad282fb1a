/*
 * Launch state that drives the worm forward at velocity while sinking, and resets the attack
 * counters on entry. It moves to nextstate when either side ray meets a wall within the scaled
 * worm length, or after 3 seconds.
 */
using UnityEngine;

public class BossWorm_Launch : EnemyState {
	
	
	private BossWorm_Enemy boss;
	public EnemyState nextstate;
	public float headDistance;
	public LayerMask wallLayers;
	
	
	public float velocity=10;
	public float wormLength= 63F;
	public bool splashes=true;
	public bool damagePlayer=true;
	
	public override void SetBehaviour ()
	{
		WormSplashParticles.activeParticles=splashes;
		
		boss= enemy.GetComponent<BossWorm_Enemy>();

		boss.ActivateExternalColliders();
		boss.DoneLaunch();
		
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
		enemy.RigidBody.velocity=-Vector3.up+enemy.transform.forward*velocity;
		
		
		// Two rays, offset left and right by the x scale, cover the body's width. Each reaches
		// wormLength × scale, for example 63 × 2 = 126 units at scale 2.
		if(Physics.Raycast(enemy.transform.position- (enemy.transform.right*enemy.transform.localScale.x),enemy.transform.forward,wormLength*enemy.transform.localScale.x,wallLayers))
		{
			SetNextState();
			
			
		}
		if(Physics.Raycast(enemy.transform.position+ (enemy.transform.right*enemy.transform.localScale.x),enemy.transform.forward,wormLength* enemy.transform.localScale.x,wallLayers))
		{
			SetNextState();
			
		}
		
		if(currentTimeInOperation>3)
			SetNextState();
		
	}
	public override void PlayerCollision (Collision collision)
	{
		if(damagePlayer)
			boss.DamagePlayer(collision);
	}
	
	
	
	public override void SetNextState ()
	{
	
		enemy.SetState(nextstate);
	}
	
	
}
