/*
 * Runs the enemy's death. The enemy moves to a non-attackable layer, and its material colour,
 * decompose value and projector fade over a timed span. Once the state's time passes timeToDestroy
 * plus 0.5, the whole enemy object is destroyed. A grounded death holds the body still; a death in
 * the air keeps moving under the base state until the enemy lands.
 */
using UnityEngine;

public class BigGrunt_Death_EnemyState : Enemy_AdvancedState
{
	
	public float timeToStartDestroying = 2;
	public float timeToDestroy = 2;
	public Color originalColor;
	public bool dying;
	private bool inAir;
	private bool groundDeath;
	private float amm = 1;
	public float hitgroundAnimtime = 0.7f;
	
	public override void SetAdvancedState ()
	{
		enemy.gameObject.layer = LayerMask.NameToLayer("Non_AttackableEnemies");
		DeActivateBlockers();
		dying =false;
		amm = 1;
		// Speeds the ground-hit clip up so its loops finish in hitgroundAnimtime: a 1.4 s clip
		// with 1 loop and 0.7 s gives speed 2.
		animationsSpeeds[2] = (animationLoops * (animations[2].length))/(hitgroundAnimtime);
		enemy.model_animation[animations[2].name].speed = animationsSpeeds[2];
		
		groundDeath = CheckGround();
		// A death in the air swaps clips 0 and 1, so UpdateAnimation, which plays index 0 in that
		// case, uses the other clip.
		if(!groundDeath) {
			inAir = true;
			AnimationClip clip = animations[0];
			animations[0] = animations[1];
			animations[1] = clip;
		}
		
	}
	
	
	public override void UpdateMovement ()
	{
		// Pins speedFactor to 1 on every update, so the crossfade times that divide by it are
		// unscaled.
		enemy.speedFactor = 1f;
		
		if(activeState) {
			
			// amm falls from 1 to 0 between timeToStartDestroying and timeToDestroy; before the
			// start it exceeds 1 and is left unclamped. When the two are equal it drops straight
			// from 1 to 0 at timeToDestroy.
			float fadeSpan = timeToDestroy - timeToStartDestroying;
			amm = fadeSpan > 0 ? 1 - (currentTimeInOperation - timeToStartDestroying) / fadeSpan : (currentTimeInOperation < timeToDestroy ? 1 : 0);
			if(amm < 0)
				amm = 0;
			// The dying flag makes DoDeath run once, half a unit of time after the fade has
			// reached zero.
			if(currentTimeInOperation > timeToDestroy + 0.5 && !dying) {
				dying = true;
				
				DoDeath();
			}
			
			// Lerp with t = 1-amm pulls the projector toward 0; once amm is 0 the projector size
			// is set to 0.
			enemy.ProjectorSize = Mathf.Lerp(enemy.ProjectorSize,0,1-amm);
		}
		
		if(!groundDeath && inAir) {
			base.UpdateMovement ();
			// Leaves the airborne branch when the velocity has a negative component along
			// gravityVector and ground is found.
			if(Vector3.Dot(enemy.RigidBody.velocity, enemy.gravityVector) < 0 && CheckGround()) {
				inAir = false;
			}
		} else {
			// When grounded or after landing, velocity is zeroed every update so the body stays in
			// place.
			enemy.RigidBody.velocity = Vector3.zero;
		}
	}
	
	public override void UpdateAnimation ()
	{
		// The colour darkens from white to black while its alpha and the decompose value follow
		// amm.
		Color color = Color.Lerp(Color.white, Color.black,1-amm);
		color.a = amm;
		
		enemy.SetMaterialColor(color);
		enemy.SetMaterialDecompose(amm);
	
		// Grounded deaths and falls play clip 0; after an airborne death lands, clip 2 plays with
		// a crossfade of a third of hitgroundAnimtime.
		if(inAir || groundDeath) {
			if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed * (1/enemy.speedFactor));
		} else {
			if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name))
				enemy.model.GetComponent<Animation>().CrossFade(animations[2].name,hitgroundAnimtime/3 * (1/enemy.speedFactor));
		}
	}
	
	public override void EndAdvanceState ()
	{
		ActivateBlockers();
	}
	
	public void DoDeath() {
		
		Destroy(enemy.gameObject);
	}
	
	public override float ValueState ()
	{
		
		// Returns -1, below the zero that the other states return when they are unavailable.
		return -1;
	}
}
