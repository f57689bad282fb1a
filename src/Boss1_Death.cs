/*
 * Final boss state. It zeroes health and resets the speed factor, then shifts the tint from white
 * to blue while dimming the lights over colorTime. It fades alpha between timeToStartDestroying
 * and timeToDestroy, shrinks the projector, and stops all child particle systems once. Blockers
 * are turned off on entry and back on at exit.
 */
using UnityEngine;

public class Boss1_Death : Enemy_AdvancedState {
	
	public float timeToStartDestroying = 2.0f, timeToDestroy = 2.0f, colorTime = 4.0f;	
	public Color originalColor;
	float coloramm = 0.0f;
	public bool dying;
	float amm = 1.0f;
	Boss1_1_Part bossPart;

	public override void SetAdvancedState ()
	{
		DeActivateBlockers();
		dying = false;
		amm = 1.0f;
		enemy.speedFactor = 1.0f;
		bossPart = GetComponent<Boss1_1_Part>();
		enemy.currentHealth = 0;
	}

	public override void UpdateMovement ()
	{
		if(activeState){
			enemy.currentHealth = 0;
			coloramm = currentTimeInOperation/colorTime;
			if(coloramm > 1.0f)
				coloramm = 1.0f;
			
			float fadeSpan = timeToDestroy-timeToStartDestroying;
			// With both defaults at 2, fadeSpan is 0, so alpha stays 1 until 2 s and then drops to
			// 0. With timeToDestroy 4, at 3 s alpha is 1 − 1/2 = 0.5.
			amm = fadeSpan > 0.0f ? 1.0f - (currentTimeInOperation - timeToStartDestroying)/fadeSpan : (currentTimeInOperation < timeToDestroy ? 1.0f : 0.0f);
			if(amm < 0.0f)
				amm = 0.0f;
			
			// The dying flag makes DoDeath run once, half a second after the fade ends.
			if(currentTimeInOperation > timeToDestroy+0.5 && !dying){
				dying = true;
				DoDeath();
			}
			// Each frame moves the projector size toward 0 by the fraction already faded.
			enemy.ProjectorSize = Mathf.Lerp(enemy.ProjectorSize, 0, 1.0f-amm);
		}
		// This runs outside the activeState check, so velocity is zeroed on every call.
		enemy.RigidBody.velocity = Vector3.zero;
	}

	public override void UpdateAnimation ()
	{
		// bossPart is assigned in SetAdvancedState, which must run before this.
		bossPart.SetLights(1.0f-coloramm);
		Color c = Color.Lerp(Color.white, new Color(0, 0.5215686f, 1.0f), coloramm);
		c.a = amm;
		enemy.SetMaterialColor(c);
		
		if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)){
			enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed*(1.0f/enemy.speedFactor));
		}
	}

	public override void EndAdvanceState ()
	{
		enemy.currentHealth = 0;
		ActivateBlockers();
	}

	public void DoDeath(){
		foreach(ParticleSystem p in enemy.GetComponentsInChildren<ParticleSystem>()){
			p.Stop();
		}
	}

	public override float ValueState ()
	{
		return -1;
	}
}
