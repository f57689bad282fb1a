/*
 * Runs an enemy through a knock-down. On entry it pushes the body back against its movement
 * direction, launches it upward, applies a forced modifier, and times a hit clip, a hit-ground
 * clip and a stand-up clip. Each update the push decays under drag while the fall speed builds
 * toward a cap until ground is found, and the velocity combines the two. Collision callbacks keep
 * currentNormal and upDir current, and the update uses them to re-orthonormalize moveDir.
 * EndBehaviour removes the modifier and reactivates the blockers that SetBehaviour deactivated.
 */
using UnityEngine;

public class BigGrunt_KnockDown_Shield_EnemyState : EnemyState 
{
	public Transform hitGroundParticles;
	public float pushBackSpeed = 1.0f;
	public float pushBackDrag = 10.0f;
	public float upwardsSpeed = 2.0f;
	public float hitAnimLength = 1.0f;
	public float hitGroundAnimLength = 2.0f;
	public Enemy_Modifier knockDown_Forced_Modifier;
	
	private float currentFall;
	private float currentPushback;
	/// <summary>
	/// Fraction of duration at which the stand-up clip takes over. At 0.6 with a duration of 2,
	/// standing starts at 1.2 s, and that clip is sped up to fit the remaining 0.8 s.
	/// </summary>
	private float standAnimePoint = 0.6f;
	
	public float fallSpeed = 45.0f;              // Higher a number, faster the character falls;

	public float fallAcceleration = 35.0f;         // How quickly will the character falls to the floor;


	public override void SetState(Enemy_CharacterController en)
	{
		// Rebuilt on every entry with one slot per clip. The code below writes indices 0, 1 and 2,
		// so at least three clips must be assigned.
		animationsSpeeds = new float[animations.Length];
		
		enemy = en;
		EnemyState.groundLayerMask = enemy.groundLayerMask;
		EnemyState.inverseGroundLayerMask = enemy.inverseGroundLayerMask;
		
		currentTimeInOperation = 0;
		
		SetBehaviour();
		
		activeState = true;
		
		
		for (int i = 0; i < animations.Length; i++)
		{
			// Speed that fits animationLoops playthroughs into duration. For example, a 1 s clip
			// with 1 loop and a duration of 2 gives 0.5. A negative duration would give a negative
			// speed, so the value is flipped to positive.
			animationsSpeeds[i] = (animationLoops * animations[i].length)/duration;
			
			if (animationsSpeeds[i] < 0)
			{
				animationsSpeeds[i] = animationsSpeeds[i] * -1;
			}
			
			enemy.model_animation[animations[i].name].speed = animationsSpeeds[i] * enemy.speedFactor;
		}
		
		// The first three clips are then re-timed: the hit clip to hitAnimLength, the ground clip
		// to hitGroundAnimLength, and the stand clip to the last (1 - standAnimePoint) share of
		// duration. For example, a 1.2 s stand clip with duration 2 gets 1.2 / 0.8 = 1.5.
		animationsSpeeds[0] = (animationLoops * animations[0].length)/hitAnimLength;
		enemy.model_animation[animations[0].name].speed = animationsSpeeds[0] * enemy.speedFactor;
		
		animationsSpeeds[1] = (animationLoops * animations[1].length)/hitGroundAnimLength;
		enemy.model_animation[animations[1].name].speed = animationsSpeeds[1] * enemy.speedFactor;
		
		animationsSpeeds[2] = (animationLoops * animations[2].length)/(duration * (1.0f - standAnimePoint));
		enemy.model_animation[animations[2].name].speed = animationsSpeeds[2] * enemy.speedFactor;
		
		
		// If the hit clip is already playing, a PlayNow queued crossfade restarts it; otherwise a
		// plain crossfade starts it. Fade time shrinks as speedFactor grows.
		if(enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)){
			enemy.model_animation.CrossFadeQueued(animations[0].name, crossFadeSpeed * (1.0f / enemy.speedFactor), QueueMode.PlayNow);
		}else{
			enemy.model_animation.CrossFade(animations[0].name, crossFadeSpeed * (1.0f / enemy.speedFactor));
		}
		
		foreach (ParticleSystem particle in particles)
		{
			if (autoPlaceParticles)
			{
				particle.transform.position = enemy.transform.position;
				particle.transform.rotation = Quaternion.LookRotation(upDir, moveDir);
				particle.transform.parent = transform;
			}
			
			particle.Clear();
			// Clearing, stepping a tiny simulation and playing restarts each effect from scratch
			// for this knock-down.
			particle.Simulate(0.0005f, true);
			particle.Play();
		}
		
		foreach(EnemyAttack att in attacks)
		{
			att.enabled = true;
			att.SetAttack(enemy);
		}
	}
	
	
	
	
	public override void AwakeBehaviour() {
	}
	
	public override void SetBehaviour()
	{
		DeActivateBlockers();
		
		// SetState calls this right after assigning enemy and before any clip setup.
		currentPushback = pushBackSpeed;
		
		// Removing the component along currentNormal keeps the push in the ground plane.
		// Normalizing makes the push strength depend only on currentPushback.
		moveDir -= Vector3.Project(moveDir, currentNormal);
		moveDir.Normalize();
		
		enemy.RigidBody.velocity = -moveDir * currentPushback * enemy.speedFactor;
		
		// The velocity below subtracts gravityVector * currentFall, so a negative value moves the
		// body along gravityVector. This code treats that as up. An upwardsSpeed of 2 gives an
		// initial lift of 2 * speedFactor.
		currentFall = -upwardsSpeed;
		
		enemy.AddModifier(knockDown_Forced_Modifier);		
	}
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{
			// While airborne or still rising, the fall speed accumulates. From -2 at an
			// acceleration of 35 it crosses zero after about 0.057 s at speedFactor 1, then keeps
			// growing to at most fallSpeed.
			if(!CheckGround() || currentFall < 0){
				currentFall += fallAcceleration * Time.deltaTime * enemy.speedFactor;
				Vector3.OrthoNormalize(ref enemy.gravityVector, ref moveDir);
				
				if (currentFall > fallSpeed)
				{
					currentFall = fallSpeed;
				}
			}else{
				// On ground, moveDir is made perpendicular to the ground normal and vertical speed
				// stops.
				Vector3.OrthoNormalize(ref currentNormal, ref moveDir);
				currentFall = 0.0f;
			}
			
			// Each frame scales the push by (1 - drag * dt * speedFactor). At drag 10 and dt 0.016
			// that is 0.84 per frame. A long frame could overshoot below zero, hence the clamp.
			currentPushback -= currentPushback * pushBackDrag * Time.deltaTime * enemy.speedFactor;
			if (currentPushback < 0.0f){
				currentPushback = 0.0f;
			}
			
			enemy.RigidBody.velocity = -moveDir * currentPushback * enemy.speedFactor - enemy.gravityVector * currentFall * enemy.speedFactor;
		}
	}
	
	public override void UpdateAnimation()
	{
				
		if (activeState)
		{
			// Clip choice: the hit clip while airborne or falling, the ground clip from the first
			// frame up to standAnimePoint, and the stand clip after that. Each clip is only
			// started when it is not already playing.
			if(!CheckGround() || currentFall > 0){
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)){
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1.0f / enemy.speedFactor));
				}
			}else if(currentTimeInOperation/duration > Time.deltaTime && currentTimeInOperation/duration < standAnimePoint && !enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)){
				enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, hitGroundAnimLength/3.0f * (1.0f / enemy.speedFactor));
				
			}else if(currentTimeInOperation > (standAnimePoint*duration) && !enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name)){
				// The stand clip's speed is reapplied before the fade, and the fade spans a third
				// of the remaining stand-up time.
				enemy.model_animation[animations[2].name].speed = animationsSpeeds[2] * enemy.speedFactor;
				enemy.model.GetComponent<Animation>().CrossFade(animations[2].name, (duration * (1.0f - standAnimePoint))/3.0f * (1.0f / enemy.speedFactor));
			}
			
		}
	}
	
	
	public override void  GroundCollision(Collision collision)
	{
		// Ground normal sampled between the body and half an up-vector above it. The loop
		// overwrites upDir and currentNormal on each contact, so the last contact decides. A steep
		// contact falls back to gravityVector.
		Vector3 ground = GetGroundNormal(transform.position, transform.position + transform.up/2);
		
		foreach (ContactPoint contact in collision.contacts)
		{
			if (Vector3.Angle(contact.normal , enemy.gravityVector) <= maxSlope)
			{
				upDir = ground;
				currentNormal = ground;
			}
			else
			{
				upDir = enemy.gravityVector;
				currentNormal = enemy.gravityVector;
			}
		}
	}
	
	public override void  GroundCollisionStay(Collision collision)
	{
		Vector3 ground = GetGroundNormal(transform.position, transform.position + transform.up/2);
		
		foreach (ContactPoint contact in collision.contacts)
		{
			// Unlike GroundCollision, steep contacts here leave the normals untouched.
			if (Vector3.Angle(contact.normal , enemy.gravityVector) <= maxSlope)
			{
				upDir = ground;
				currentNormal = ground;
			}
		}
	}
	
	public override float ValueState()
	{
		return 0.0f;
	}

	public override void HitByAttack()
	{
		// A hit while airborne restarts the state timer, which prolongs the knock-down. A hit on
		// the ground does not.
		if (!CheckGround())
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
