/*
 * Death state in which SetBehaviour gives the materials a dissolve texture, flattens moveDir
 * against gravity and forces a knockdown modifier. UpdateBehaviour then drives an upward arc and a
 * fall, both with a backward drag, from animation curves. Meanwhile a fade factor counts down over
 * timeToDestroy, and the enemy is destroyed half a second after the fade ends. UpdateAnimation
 * picks the hit, fall or ground clip from the same clock and darkens the material by the fade.
 */
using UnityEngine;

public class NimbleBoy_Death_EnemyState : EnemyState {

	public Color originalColor;
	public bool dying;
	public Texture2D death_Shader_Texture;
	public Transform hitGroundParticles;
	public float timeToDestroy = 2.0f;
	/// <summary>
	/// amm falls from 1 to 0 over timeToDestroy. sinAmm is its sine-eased form.
	/// </summary>
	float amm=1;
	float sinAmm=1;

	public AnimationCurve arcAnimation;
	public float arcDuration=1;
	public float arcMagnitude = 7;
	public AnimationCurve fallAnimation;
	public float fallDuration=1;
	public float fallMagnitude = 15;
	private float fallTime=0;
	public AnimationCurve dragAnimation;
	public float dragDuration=1;
	public float dragMagnitude = 10;
	
	
	public Enemy_Modifier knockDown_Forced_Modifier;
	
	public float downTime = 1.5f;
	public float hitAnimLength = 1;
	public float hitGroundAnimLength = 2;
	bool inAir;

	public override void SetBehaviour ()
	{
		dying = false;
		amm = 1;
		foreach(var mr in enemy.model.GetComponentsInChildren<MeshRenderer>() )
		{
			// With several renderers, originalColor ends up as the color of the last renderer.
			originalColor = mr.material.color;
			mr.material.SetTexture("_DissolveTex", death_Shader_Texture);
		}

		DeActivateBlockers();
		
		currentNormal = enemy.gravityVector;
		moveDir -= Vector3.Project(moveDir,currentNormal);
		moveDir.Normalize();
		
		enemy.AddModifier(knockDown_Forced_Modifier);
		
		fallTime = 0;
		inAir = true;
		
	}

	private void DoDeath(){
		Destroy(enemy.gameObject);
	}

	public override void UpdateBehaviour ()
	{
		if(activeState)
		{
			// Example: with timeToDestroy 2, 0.5 s elapsed gives amm 0.75. From 2 s onward amm
			// stays clamped at 0.
			amm = 1-currentTimeInOperation/timeToDestroy;
			if(amm<0)
				amm=0;
			sinAmm = Mathf.Sin(Mathf.PI/2*amm);
			// dying makes the destroy run once, 0.5 s after the fade reaches 0.
			if(currentTimeInOperation>timeToDestroy+0.5f && !dying)
			{
				dying = true;
				DoDeath();
			}
			// The lerp factor grows as amm falls, so the projector reaches 0 when amm does.
			enemy.ProjectorSize = Mathf.Lerp(enemy.ProjectorSize, 0, (1-amm));
		}
		
		
		
		if(activeState)
		{
			if(currentTimeInOperation < arcDuration)
			{
				// During the arc, velocity is the arc curve along the normal minus the drag curve
				// along moveDir, all scaled by speedFactor.
				enemy.RigidBody.velocity = ((currentNormal*arcAnimation.Evaluate(currentTimeInOperation/arcDuration)*arcMagnitude)-moveDir*dragAnimation.Evaluate(Mathf.Min(currentTimeInOperation/dragDuration,1))*dragMagnitude)*enemy.speedFactor;
				
				
			}
			else
			{
				if(CheckGround())
				{
					// On the first grounded frame after being airborne, fallTime restarts and the
					// hit-ground particles are moved, re-parented and replayed.
					if(inAir){
						inAir = false;
						fallTime =0;
						hitGroundParticles.transform.position = enemy.transform.position;
						hitGroundParticles.transform.rotation = Quaternion.LookRotation(moveDir, currentNormal);
						hitGroundParticles.transform.parent = transform;
						hitGroundParticles.GetComponent<ParticleSystem>().Clear();
						hitGroundParticles.GetComponent<ParticleSystem>().Play();
					}else{
						fallTime+=Time.deltaTime*enemy.speedFactor;
					}
				}else{	
					
					// Leaving the ground after landing resets fallTime and keeps the clock at or
					// past arcDuration so the arc is not replayed.
					if(!inAir){
						inAir = true;
						fallTime =0;
						currentTimeInOperation = Mathf.Max(currentTimeInOperation, arcDuration);
					}
					
					fallTime+=Time.deltaTime*enemy.speedFactor;
				}
				
				// Downward speed is fallMagnitude times one minus the fall curve, so the pull
				// weakens as the curve rises. The drag still follows the main clock.
				enemy.RigidBody.velocity = ((-currentNormal*(1-fallAnimation.Evaluate(Mathf.Min(fallTime/fallDuration,1)))*fallMagnitude)-moveDir*dragAnimation.Evaluate(Mathf.Min(currentTimeInOperation/dragDuration,1))*dragMagnitude)*enemy.speedFactor;
			}
		}
	}
	
	public override void UpdateAnimation ()
	{
		if(activeState)
		{
			// Each clip speed is set so that animationLoops plays fit into that clip's chosen
			// length.
			if(currentTimeInOperation<arcDuration && inAir){
				animationsSpeeds[0] = (animationLoops * animations[0].length)/hitAnimLength;
				enemy.model_animation[animations[0].name].speed = animationsSpeeds[0]*enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed*(1.0f/enemy.speedFactor));
				}
			}else if(currentTimeInOperation>arcDuration && inAir){
				animationsSpeeds[1] = (animationLoops * animations[1].length)/fallDuration;
				enemy.model_animation[animations[1].name].speed = animationsSpeeds[1]*enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,crossFadeSpeed*(1.0f/enemy.speedFactor));
				}
			}else{
				animationsSpeeds[2] = (animationLoops * animations[2].length)/hitGroundAnimLength;
				enemy.model_animation[animations[2].name].speed = animationsSpeeds[2]*enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[2].name,crossFadeSpeed*(1.0f/enemy.speedFactor));
				}
			}
		}
		
		if(activeState)
		{
			// The color fades toward black while alpha follows amm, ending fully transparent
			// black.
			Color c = Color.Lerp(originalColor, Color.black, (1-amm));
			c.a = amm;
			enemy.SetMaterialColor(c);
		}
		
	}
	
	public override void GroundCollision (Collision collision)
	{
		Vector3 normal = GetGroundNormal(transform.position, transform.position+transform.up/2);
		
		foreach(ContactPoint point in collision.contacts)
		{
			// Each contact overwrites the result, so the last contact decides between the sampled
			// ground normal and gravity.
			if(Vector3.Angle(point.normal, enemy.gravityVector)
			   <=maxSlope)
			{
				upDir = normal;
				currentNormal = normal;
			}else{
				upDir = enemy.gravityVector;
				currentNormal = enemy.gravityVector;
			}
		}
	}
	
	public override void GroundCollisionStay (Collision collision)
	{
		Vector3 normal = GetGroundNormal(transform.position, transform.position+transform.up/2);
		foreach(ContactPoint point in collision.contacts)
		{
			// Unlike GroundCollision, steep contacts leave the normals as they are.
			if(Vector3.Angle(point.normal, enemy.gravityVector)
			   <=maxSlope)
			{
				upDir = normal;
				currentNormal = normal;
			}
		}
	}
	
	public override float ValueState ()
	{
		return -1;
	}
	
	public override void EndBehaviour ()
	{
		enemy.RemoveModifier(knockDown_Forced_Modifier);
		ActivateBlockers();
	}
	
}
