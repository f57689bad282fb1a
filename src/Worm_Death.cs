/*
 * Death state that fades the worm out and then destroys it. UpdateMovement derives amm from time
 * in the state, shrinks the projector with it and destroys the object once past timeToDestroy +
 * 0.5 s. UpdateAnimation turns amm into a darkening, fading, decomposing material, and speedFactor
 * is pinned to 1 throughout.
 */
using UnityEngine;

public class Worm_Death : Enemy_AdvancedState {

	public Color originalColor;
	public bool dying = false;
	
	bool inAir;
	float timeInGround = 0;
	
	public float timeToStartDestroying = 2;
	public float timeToDestroy = 2;
	
	public override void SetAdvancedState() {
		
		DeActivateBlockers();
		
		dying = false;
		
		amm = 1;
		
	}

	float amm = 1;
	
	public override void UpdateMovement(){
		
		enemy.speedFactor = 1;
		
		if (activeState) {
			
		// amm fades 1 to 0 between timeToStartDestroying and timeToDestroy; with both set to 2 there
		// is no fade span and amm drops straight from 1 to 0.
		float fadeSpan = timeToDestroy - timeToStartDestroying;
		if (fadeSpan > 0) {
			amm = 1 - ((currentTimeInOperation - timeToStartDestroying) / fadeSpan);
		} else {
			amm = currentTimeInOperation < timeToStartDestroying ? 1 : 0;
		}
		
		if (amm < 0) {
			amm = 0;
		}
		
		// dying limits DoDeath to one call; at the defaults it fires after 2.5 s.
		if (currentTimeInOperation > timeToDestroy + 0.5 && !dying) {
			dying = true;						
			DoDeath ();
		}
		
		enemy.ProjectorSize = Mathf.Lerp(enemy.ProjectorSize, 0, 1 - amm);
		}
		
		base.UpdateMovement();
		
	}
	
	public override void UpdateAnimation() {
	
		base.UpdateAnimation();
		
		// amm 0.5 gives mid grey at half alpha; amm 0 gives black, fully transparent.
		Color newColor = Color.Lerp(Color.white,Color.black, 1 - amm);
		
		newColor.a = amm;
		
		enemy.SetMaterialColor(newColor);
		
		enemy.SetMaterialDecompose(amm);
		
	}
	
	public void DoDeath(){
		Object.Destroy(enemy.gameObject);
	}
	
	public override float ValueState(){
				
		return -1;
		
	}

}
