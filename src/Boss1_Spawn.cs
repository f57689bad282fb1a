/*
 * Boss1_1 spawn intro. It hides the ground particles and shadow, then ramps head and body lights
 * once set fractions of the clip pass. On exit it restores speed, lights, particles and shadow.
 */
using UnityEngine;

public class Boss1_Spawn : Enemy_AdvancedState {
	private float headLightTimer;
	private float bodyLihghtTimer;
	private Boss1_1_Enemy bossEnemy;
	public float pointLightHead = 0.15f;
	public float pointLightBody = 0.65f;
	private Boss1_1_Part boss;
	public float lightTime = 0.25f;
	
	public override void SetAdvancedState ()
	{
		bossEnemy = transform.parent.GetComponent<Boss1_1_Enemy>();
		bossEnemy.bossGroundParticles.Stop();
		bossEnemy.shadowProjection.enabled = false;
		originalspeefactor = enemy.speedFactor;
		enemy.speedFactor=1;
		duration = animations[0].length;
		boss = GetComponent<Boss1_1_Part>();
		base.SetAdvancedState();
	}
	
	private float originalspeefactor;
	
	public override void EndAdvanceState ()
	{
		enemy.speedFactor = originalspeefactor;
		boss.SetLights (1);
		bossEnemy.bossGroundParticles.Play();
		bossEnemy.shadowProjection.enabled = true;
		base.EndAdvanceState ();
	}
	
	public override void UpdateMovement ()
	{
		base.UpdateMovement ();
		// Stopped every tick so the particles stay off for the whole intro.
		bossEnemy.bossGroundParticles.Stop();
		if (currentTimeInOperation/duration > pointLightHead)
		{
			// Each timer counts only past its threshold; with a 4 s clip the head light starts at
			// 0.6 s and is full 0.25 s later. These timers are not reset on entry.
			headLightTimer+=Time.deltaTime;
		}
		if (currentTimeInOperation/duration > pointLightBody)
		{
			bodyLihghtTimer+=Time.deltaTime;
			bossEnemy.shadowProjection.enabled = true;
		}
		boss.SetLights(Mathf.Clamp01(bodyLihghtTimer/lightTime));
		boss.SetHeadLights(Mathf.Clamp01(headLightTimer/lightTime));
	}
}
