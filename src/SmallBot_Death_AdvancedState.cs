/*
 * Runs the bot's death. It falls and plays a hit animation until it lands, then plays a
 * ground-impact clip and a death clip. Meanwhile it fades the material and shrinks the projector,
 * then destroys the enemy object. The fade amount amm is computed in UpdateMovement and read by
 * UpdateAnimation for the color and decompose values.
 */
using UnityEngine;

public class SmallBot_Death_AdvancedState : Enemy_AdvancedState {

	public Color originalColor; 
	public bool dying = false;
	bool inAir; 
	float timeInGround;

	public float timeToStartDestroying = 2f;
	public float timeToDestroy = 2f;
	float amm = 1;

	public float hitAnimtime = .5f;
	public float hitgroundAnimtime = .7f;
	public float deathAnimTime = .7f;
	
	public override void SetAdvancedState() {
		
		// Moves the dying bot to a layer named "Non_AttackableEnemies".
		enemy.gameObject.layer = LayerMask.NameToLayer ("Non_AttackableEnemies");
		DeActivateBlockers ();
		dying = false;
		amm = 1;
		
		// Stretches each clip to a set time: a 1 s clip with animationLoops 1 and hitAnimtime 0.5
		// plays at speed 2.
		animationsSpeeds[0] = (animationLoops)*animations[0].length/hitAnimtime;
		enemy.model_animation[animations[0].name].speed = animationsSpeeds[0];
		animationsSpeeds[1] = (animationLoops)*animations[1].length/hitgroundAnimtime;
		enemy.model_animation[animations[1].name].speed = animationsSpeeds[1];
		animationsSpeeds[2] = (animationLoops)*animations[2].length/deathAnimTime;
		enemy.model_animation[animations[2].name].speed = animationsSpeeds[2];
		
		// The bot starts airborne, so the falling branch runs until the ground is found.
		inAir = true;
		
	}
	
	public override void UpdateMovement() {
		enemy.speedFactor = 1;
		if(activeState) {
			// Fade amount runs 1 before timeToStartDestroying down to 0 at timeToDestroy; when the
			// two are equal it drops straight from 1 to 0 at timeToDestroy.
			float fadeSpan = timeToDestroy-timeToStartDestroying;
			// With timeToStartDestroying 2 and timeToDestroy 4, time 3 gives amm 0.5, and time 1
			// gives 1.5, which is then used as is.
			amm = fadeSpan > 0 ? 1f-(currentTimeInOperation-timeToStartDestroying)/fadeSpan : (currentTimeInOperation < timeToDestroy ? 1f : 0f);
			if(amm < 0) amm = 0;
			// Destruction comes half a second after the fade finishes; dying makes sure DoDeath
			// runs once.
			if(currentTimeInOperation > timeToDestroy+.5f && !dying) {
				dying = true;
				DoDeath(); 
			}
			// Uses 1-amm as the Lerp factor, so the projector is unchanged while amm is 1 and
			// drops to 0 once amm reaches 0.
			enemy.ProjectorSize = Mathf.Lerp(enemy.ProjectorSize,0,1-amm);
		}
		if(inAir) {
			base.UpdateMovement();  
			// Landing counts only while the velocity points against gravityVector and CheckGround
			// succeeds.
			if(Vector3.Dot(enemy.RigidBody.velocity,enemy.gravityVector) < 0 && CheckGround()) {
				inAir = false;
				
			}
		}
		else {					
			timeInGround += Time.deltaTime; 
			// Once grounded, a constant velocity along -gravityVector, scaled by
			// movementSpeedVertical, replaces the base movement.
			enemy.RigidBody.velocity = -enemy.gravityVector*movementSpeedVertical;
		}
	}
	
	public override void UpdateAnimation() {
		
		// amm 1 gives opaque white, and amm 0 gives transparent black.
		Color c = Color.Lerp(Color.white,Color.black,1-amm);
		c.a = amm;
		enemy.SetMaterialColor(c);
		enemy.SetMaterialDecompose(amm);
			
		if(inAir) {
			if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)) {
				enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed*(1/enemy.speedFactor));
			}
		}
		else if(timeInGround < hitgroundAnimtime) {
			if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)) {
				// The cross-fade lasts a fifth of hitgroundAnimtime: 0.7 gives 0.14 s at
				// speedFactor 1.
				enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,(hitgroundAnimtime)/5*(1/enemy.speedFactor));
			}
		}
		else {
			if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name)) {
				enemy.model.GetComponent<Animation>().CrossFade(animations[2].name,(hitgroundAnimtime)/5*(1/enemy.speedFactor));
			}
		}
	}
	
	public void DoDeath() { 
		Destroy(enemy.gameObject);
	}

	public override float ValueState() {
		// -1 means valuation is not the way into the death state.
		return -1;
	}
	
	
}
