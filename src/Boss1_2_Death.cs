/*
 * On entry the death state disables blockers and turns the glow and light off. After timeToDestroy
 * plus half a second it splits the boss into death parts and fires a detached explosion.
 */
using UnityEngine;

public class Boss1_2_Death : Enemy_AdvancedState
{
	public Color originalColor;
	public bool dying;
	public Light bossLight;
	public ParticleSystem bigExplosion;
	public float timeToDestroy = 2.0f;
	
	
	public override void SetAdvancedState ()
	{
		DeActivateBlockers();
		dying = false;
		enemy.speedFactor = 1;
		enemy.SetMaterialSelfIllumination(0.0f);
		bossLight.intensity = 0;
	}
	
	public override void UpdateMovement ()
	{
		
		// The dying flag makes DoDeath run once; with the default 2.0 it fires at 2.5 s.
		if (activeState&&currentTimeInOperation >timeToDestroy+0.5f&&!dying)
		{
			dying = true;
			DoDeath();
		}
	}
	
	public override void UpdateAnimation ()
	{
		if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
		{
			enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed * (1/enemy.speedFactor));
		}
	}
	
	
	public override void EndAdvanceState ()
	{
		ActivateBlockers();
	}
	
	public void DoDeath ()
	{
		foreach (Enemy_Death_Part part in enemy.GetComponentsInChildren<Enemy_Death_Part>())
		{
			part.DoDeath(enemy.transform.position);
		}
		
		// Detached so it no longer moves with the boss hierarchy.
		bigExplosion.transform.parent = null;
		
		
		bigExplosion.Simulate(0.0005f,true);
		bigExplosion.Play();
	}
	
	 public override float ValueState ()
	{
		// -1 never beats ProcessAI's starting maximum of 0, so this state is only entered by
		// direct calls.
		return -1;
	}
	
	public override void LateUpdateDraw()
	{
		enemy.model.position = enemy.transform.position;
		
		if (activeState)
		{
			previousRot = enemy.model.rotation;
		}
	}
}
