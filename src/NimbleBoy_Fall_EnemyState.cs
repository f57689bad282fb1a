/*
 * Fall state. While airborne, the enemy moves forward along a flattened moveDir, and its downward
 * speed grows at fallAcceleration up to fallSpeed while the state clock is held at 0. On the
 * ground, a downward speed below fallRecoverySpeed pushes the clock past duration. A harder
 * landing instead stops the enemy, plays the ground particles and stuns it. Leaving the ground
 * again restarts the fall.
 */
using UnityEngine;

public class NimbleBoy_Fall_EnemyState : EnemyState {
	

	public Enemy_Modifier knockDown_Air_Modifier;
	public float forwardSpeed = 5;
	private float fallSpeed = 25;
	private float fallAcceleration = 20;
	private float fallRecoverySpeed = 3;
	private float currentRecoveryTime;
	
	private bool isFalling;
	private float currentFall;
	private bool stunned;
	public ParticleSystem hitGroundParticles;
	
	public override void AwakeBehaviour()
	{
		
	}
	
	
	public override void SetBehaviour ()
	{
		upDir = enemy.gravityVector;
		// moveDir is flattened against the previous currentNormal before that normal is reset to
		// gravity.
		moveDir -= Vector3.Project(moveDir,currentNormal);
		moveDir.Normalize();
		
		currentNormal = enemy.gravityVector;
		
		currentRecoveryTime = 0;
		
		currentFall =0;
		
		isFalling = true;
		
		stunned = false;
		
		enemy.AddModifier(knockDown_Air_Modifier);
		
		hitGroundParticles.transform.position =enemy.transform.position;
		
	}
	
	public override void UpdateBehaviour ()
	{
		if(activeState)
		{
			if(!CheckGround())
			{
				upDir = enemy.gravityVector;
				
				currentNormal = enemy.gravityVector;
				
				if(!isFalling)
				{
					
					upDir = enemy.gravityVector;
					moveDir -= Vector3.Project(moveDir,currentNormal);
					moveDir.Normalize();
					currentNormal = enemy.gravityVector;
					
					currentRecoveryTime = 0;
					
					currentFall =0;
					
					isFalling = true;
					
					enemy.AddModifier(knockDown_Air_Modifier);
					
					stunned = false;
				}
				else
				{
					// Example: fallAcceleration 20 over a 0.1 s frame at speedFactor 1 adds 2. The
					// cap of 25 is reached after 1.25 s.
					currentFall += Time.deltaTime*enemy.speedFactor*fallAcceleration;
				}
				
				if(currentFall > fallSpeed)
				{
					currentFall = fallSpeed;
				}
				
				enemy.RigidBody.velocity = moveDir*forwardSpeed*enemy.speedFactor - currentNormal*currentFall;
				
				// The clock stays at 0 while airborne, so recovery timing begins at landing.
				currentTimeInOperation=0;
			}
			else
			{
				isFalling = false;
				
				// Once stunned, the enemy stays stunned until the state restarts or it leaves the
				// ground.
				if(Vector3.Project(enemy.RigidBody.velocity,currentNormal).magnitude < fallRecoverySpeed && !stunned)
				{
					currentTimeInOperation = duration +1;
					enemy.RigidBody.velocity = moveDir*forwardSpeed*enemy.speedFactor - currentNormal*currentFall;
				}
				else
				{
					stunned = true;
					
					enemy.RigidBody.velocity = Vector3.zero;
					if(!hitGroundParticles.isPlaying){
						hitGroundParticles.Simulate(0.0005f);	
						hitGroundParticles.Play();
					}
				}
				
			}	
		}
		
	}
	
	public override void UpdateAnimation ()
	{
		if(activeState)
		{
			if(isFalling)
			{
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed*(1.0f/enemy.speedFactor));
				}
			}
			else
			{
				// The recovery clip is stretched to last duration.
				enemy.model_animation[animations[1].name].speed = (enemy.model_animation[animations[1].name].length/duration)*enemy.speedFactor;
				
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,0.05f*(1.0f/enemy.speedFactor));
				}
			}
		}
	}
	
	public override void EndBehaviour ()
	{	
		// The modifier is removed only if the enemy still holds it.
		if(enemy.modifiers.Contains(knockDown_Air_Modifier))
		{
			enemy.RemoveModifier(knockDown_Air_Modifier);
		}
	}
	
	public override void GroundCollision (Collision collision)
	{
		hitGroundParticles.Stop();
		
	}
	
	public override void GroundCollisionExit (Collision collision)
	{
		
	}
	
	public override float ValueState ()
	{
		
		
		return -1;
	}
	
}
