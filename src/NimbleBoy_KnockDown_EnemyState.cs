/*
 * Moves a knocked-down enemy through a timed launch arc, a fall until it touches ground, and a
 * down period, after which it walks again. On entry the facing is flattened against gravity and a
 * forced knock-down modifier is added; EndBehaviour removes it. UpdateBehaviour sets the rigidbody
 * velocity each frame from curves indexed by currentTimeInOperation and fallTime. UpdateAnimation
 * picks one of three clips from the same arc timer and the inAir flag. Ground collisions refresh
 * currentNormal, which sets the direction of both the arc and the fall.
 */
using UnityEngine;

public class NimbleBoy_KnockDown_EnemyState : EnemyState {

	public Transform hitGroundParticles;
	
	public float arcDuration = 1;
	public float arcMagnitude = 7;
	public float fallDuration = 1;
	public float fallMagnitude = 15;
	public float dragDuration = 1;
	public float dragMagnitude = 10;
	public float downTime = 1.5f;
	
	public float hitAnimLength = 1;
	public float hitGroundAnimLength = 2;
	
	public AnimationCurve arcAnimation;
	public AnimationCurve fallAnimation;
	private float fallTime = 0;
	public AnimationCurve dragAnimation;
	
	public Enemy_Modifier knockDown_Forced_Modifier;
	
	private bool inAir = false;
	
	public NimbleBoy_KnockDown_EnemyState()
	{

	}
	
	public override void AwakeBehaviour()
	{
	}
	
	public override void SetBehaviour()
	{
		DeActivateBlockers();
		
		currentNormal = enemy.gravityVector;
		// Removes the gravity component of moveDir so the backward drag runs along the ground
		// plane. If moveDir were parallel to gravity, it would become zero here and Normalize
		// would leave it zero.
		moveDir -= Vector3.Project(moveDir, currentNormal);
		moveDir.Normalize();
		
		enemy.AddModifier(knockDown_Forced_Modifier);
		
		fallTime = 0;
		inAir = true;
	}
	
	public override void UpdateBehaviour()
	{
		if(activeState)
		{
			if(currentTimeInOperation < arcDuration)
			{
				// During the arc, velocity is the launch curve along currentNormal minus a drag
				// along moveDir. The drag time is clamped to 1, so the drag holds its last curve
				// value once dragDuration passes. Example: with arcDuration 1 and t 0.5,
				// arcAnimation is sampled at 0.5 and scaled by 7 and speedFactor.
				enemy.RigidBody.velocity = currentNormal * arcAnimation.Evaluate(currentTimeInOperation / arcDuration) * arcMagnitude * enemy.speedFactor - moveDir * dragAnimation.Evaluate(Mathf.Min(currentTimeInOperation / dragDuration, 1)) * dragMagnitude * enemy.speedFactor;
			}
			else
			{
				if(CheckGround())
				{
					// On the first grounded frame after being airborne, the down timer resets and
					// the landing particles are placed, oriented and restarted at the enemy.
					if(inAir)
					{
						inAir = false;
						fallTime = 0;
						hitGroundParticles.position = enemy.transform.position;
						hitGroundParticles.rotation = Quaternion.LookRotation(moveDir, currentNormal);
						hitGroundParticles.parent = transform;
						hitGroundParticles.GetComponent<ParticleSystem>().Clear();
						// Clear followed by a near-zero Simulate (children included) resets the
						// system before Play, so every landing replays the effect.
						hitGroundParticles.GetComponent<ParticleSystem>().Simulate(0.0005f, true);
						hitGroundParticles.GetComponent<ParticleSystem>().Play();
					}
					else
					{
						// The down timer advances by scaled time. With downTime 1.5 and
						// speedFactor 1, the enemy walks again about 1.5 s after landing.
						fallTime += Time.deltaTime * enemy.speedFactor;
						
						if(fallTime > downTime)
						{
							enemy.SetWalk();
						}
					}
				}
				else 
				{
					// Leaving the ground after landing puts the enemy back in the air. Pinning the
					// arc timer at arcDuration keeps the arc from replaying and restarts drag from
					// that point.
					if(!inAir)
					{
						inAir = true;
						fallTime = 0;
						currentTimeInOperation = arcDuration;
					}
					
					fallTime += Time.deltaTime * enemy.speedFactor;
				}
				
				// Fall speed is fallMagnitude scaled by one minus the fall curve at
				// fallTime/fallDuration, clamped at 1. If the curve starts at 0, the first frames
				// fall at the full 15. The drag term keeps using the arc timer, not fallTime.
				enemy.RigidBody.velocity = -currentNormal * (1 - fallAnimation.Evaluate(Mathf.Min(fallTime / fallDuration, 1))) * fallMagnitude * enemy.speedFactor - moveDir * dragAnimation.Evaluate(Mathf.Min(currentTimeInOperation / dragDuration, 1)) * dragMagnitude * enemy.speedFactor;
			}    	
		}
	}
	
	public override void UpdateAnimation()
	{
		if(activeState)
		{
			// The arc clip plays while the arc timer runs and the enemy is airborne, the fall clip
			// plays after it, and the landing clip plays otherwise. At exactly arcDuration while
			// airborne, as set when the enemy leaves the ground, neither of the first two tests
			// holds, so the landing clip plays.
			if(currentTimeInOperation < arcDuration && inAir)
			{
				// This speed fits animationLoops passes of the clip into hitAnimLength seconds.
				// Example: a 0.5 s clip with one loop and hitAnimLength 1 plays at speed 0.5,
				// before the speedFactor scaling.
				animationsSpeeds[0] = (animationLoops * animations[0].length) / hitAnimLength;
				enemy.model_animation[animations[0].name].speed = animationsSpeeds[0] * enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1 / enemy.speedFactor));
				}
			}
			else if(currentTimeInOperation > arcDuration && inAir)
			{
				animationsSpeeds[1] = (animationLoops * animations[1].length) / fallDuration;
				enemy.model_animation[animations[1].name].speed = animationsSpeeds[1] * enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / enemy.speedFactor));
				}
			}
			else
			{
				animationsSpeeds[2] = (animationLoops * animations[2].length) / hitGroundAnimLength;
				enemy.model_animation[animations[2].name].speed = animationsSpeeds[2] * enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[2].name, crossFadeSpeed * (1 / enemy.speedFactor));
				}
			}
		}
	}
	
	
	public override void GroundCollision(Collision collision)
	{
		// The ground normal is sampled once per collision. For each contact, a slope within
		// maxSlope of gravity adopts that normal and a steeper one falls back to gravity; the last
		// contact decides.
		Vector3 temporaryNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2);
		
		foreach(ContactPoint contact in collision.contacts)
		{
			if(Vector3.Angle(contact.normal , enemy.gravityVector) <= maxSlope)
			{
				upDir = temporaryNormal;
				currentNormal = temporaryNormal;
			}
			else
			{
				upDir = enemy.gravityVector;
				currentNormal = enemy.gravityVector;
			}
		}	
	}
	
	/// <summary>
	/// Unlike GroundCollision, steep contacts leave the normals untouched while the enemy stays in
	/// contact.
	/// </summary>
	public override void GroundCollisionStay(Collision collision)
	{
		Vector3 temporaryNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2);
		
		foreach(ContactPoint contact in collision.contacts)
		{
			if(Vector3.Angle(contact.normal , enemy.gravityVector) <= maxSlope)
			{
				upDir = temporaryNormal;
				currentNormal = temporaryNormal;
			}
		}	
	}
	
	public override float ValueState()
	{
		return 0;
	}
	
	/// <summary>
	/// A hit while airborne restarts the launch arc. Hits on the ground leave the timers alone.
	/// </summary>
	public override void HitByAttack()
	{
		if(!CheckGround())
		{			
			currentTimeInOperation = 0;
		}
	}
	
	public override void EndBehaviour()
	{
		enemy.RemoveModifier(knockDown_Forced_Modifier);
		ActivateBlockers();
	}
	
}
