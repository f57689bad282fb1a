/*
 * Airborne state for the rocket character. Stick input steers the horizontal velocity directly,
 * and holding Jump burns fuel from the shared Rocket_Controller to add speed along gravityVector.
 * Without thrust, the player accelerates along -gravityVector up to a capped speed. SetBehaviour
 * loads the jump speed and fuel rate and resets the fall speed. UpdateBehaviour rebuilds velocity
 * each frame, horizontal part first, then vertical. The collision handlers end the state in
 * walking or fall recovery on landing.
 */
using UnityEngine;

public class Rocket_Fall_State : CharacterState 
{
	#region Constructor
	public Rocket_Fall_State()
	{
		
	}
	#endregion
	
	#region Attributes	

	#region Falling
	/// <summary>
	/// Static, so every instance shares one fall cap and one acceleration, in units per second.
	/// </summary>
	public static float fallSpeed = 8.0f;
	public static float fallAcceleration = 20.0f;
	#endregion
	
	#region Rocket Controller Variables
	private bool goingUp;
	private float rocketMoveSpeed = 5f;
	private float rocketUpSpeed = 5f;
	/// <summary>
	/// Current speed along -gravityVector while not thrusting.
	/// </summary>
	private float currentFall = -fallSpeed;
	public float fuelConsumption = 1f;
	public float fallAnimLength = 0.5f;
	public ParticleSystem startParticles;
	public ParticleSystem sputter;
	#endregion
	#endregion
	#region Methods
	public override void SetBehaviour()
	{
		upDir = player.gravityVector;
		player.currentNormal = player.gravityVector;
		// Every fall starts with zero vertical speed, whatever the previous state left behind.
		currentFall = 0;
		fuelConsumption = Rocket_Controller.jumpFuelConsumption;
		rocketUpSpeed = Rocket_Controller.jumpSpeed;
		goingUp = false;
		// Launch particles play only when the state starts on the ground.
		if(CheckGround() && startParticles)
		{
			startParticles.Play();
		}
	}
	
	public override void UpdateBehaviour() 
	{
		if(activeState)
		{
			#region Move Direction
			upDir = player.gravityVector;
			Vector3 inputDirection = GameInput.GetAxisInput(player.gravityVector)*rocketMoveSpeed;
			// Below the 0.05 threshold, horizontal velocity is zeroed and moveDir is made
			// perpendicular to upDir so the facing stays usable.
			if(inputDirection.magnitude >0.05f)
			{
				// Removes the vertical part so steering never adds lift.
				moveDir = inputDirection-Vector3.Project(inputDirection, player.gravityVector);
				player.RigidBody.velocity = moveDir*player.speedFactor;
			}
			else
			{
				player.RigidBody.velocity = Vector3.zero;
				Vector3.OrthoNormalize(ref upDir, ref moveDir);
			}
			
			moveDir.Normalize();
			#endregion
			
			#region jetpack control
			if(GameInput.IsPressed(InputButton.Jump))
			{
				Rocket_Controller.Rocket_Fuel -= Time.deltaTime*fuelConsumption*player.speedFactor;
				// Empty fuel is clamped at zero and forces goingUp false, so holding Jump then no
				// longer thrusts.
				if(Rocket_Controller.Rocket_Fuel <= 0)
				{
					Rocket_Controller.Rocket_Fuel = 0;
					goingUp = false;
				}
				else
				{
					goingUp = true;
				}
			}
			else
			{
				goingUp = false;
			}
			#endregion
			
			#region Vertical State
			if(!goingUp)
			{
				// Without thrust the sputter effect runs and the thrust particles stop emitting,
				// including when out of fuel.
				sputter.Simulate(0.0005f,true);
				sputter.Play();
				foreach(ParticleSystem particle in particles)
				{
					particle.enableEmission = false;
				}
				// Velocity is applied before currentFall grows, so the first frame after a reset
				// adds no vertical speed; with the defaults the fall reaches its cap of 8 after
				// 0.4 seconds.
				player.RigidBody.velocity = player.RigidBody.velocity - currentFall*player.gravityVector*player.speedFactor;
				currentFall += fallAcceleration*Time.deltaTime*player.speedFactor;
				if(currentFall > fallSpeed)
					currentFall = fallSpeed;
			}
			else
			{
				// Thrust adds rocketUpSpeed along gravityVector and clears currentFall, so the
				// next fall starts again from zero.
				player.RigidBody.velocity = player.RigidBody.velocity + player.gravityVector*(rocketUpSpeed)*player.speedFactor;
				currentFall = 0;
				foreach(ParticleSystem particle in particles)
				{
					particle.enableEmission = true;
				}
				sputter.Stop();
			}
			#endregion	
		}
	}
	
	public override void UpdateAnimation() 
	{
		if(activeState)
		{
			// A negative dot means moving along -currentNormal, which plays clip 1; otherwise clip
			// 0 plays. Either clip's speed fits animationLoops cycles into fallAnimLength.
			if(Vector3.Dot(player.RigidBody.velocity,player.currentNormal) < 0)
			{
				if(!player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					animationsSpeeds[1] = animationLoops*animations[1].length/fallAnimLength;
					player.model_animation[animations[1].name].speed = animationsSpeeds[1]*player.speedFactor;
					player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed*(1/player.speedFactor));
				}
			}
			else
			{
				if(!player.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					animationsSpeeds[0] = animationLoops*animations[0].length/fallAnimLength;
					player.model_animation[animations[0].name].speed = animationsSpeeds[0]*player.speedFactor;
					player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed*(1/player.speedFactor));
				}
			}
		}
		
	}
	
	public override void GroundCollision(Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts)
		{
				
			Vector3 groundNormal = GetGroundNormal(contact.point);
			if(groundNormal.magnitude != 0)
			{
				// A positive dot means the surface faces along gravityVector, i.e. a floor. A
				// walkable floor lands the player, and an impact speed above
				// fallRecoverySpeedLimit leads to fall recovery instead of walking. Any other
				// surface only resets the normals.
				if(Vector3.Dot(player.gravityVector,groundNormal) > 0)
				{
					Vector3 verticalVel= Vector3.Project(collision.relativeVelocity,groundNormal);
					
					if(Vector3.Angle(groundNormal,player.gravityVector) <= maxSlope)
					{
						if(verticalVel.magnitude > fallRecoverySpeedLimit)
						{
							player.SetFallRecovery();
							
						}
						else
						{
							
							player.SetWalk();
						}
					}else
					{
						upDir = player.gravityVector;
						player.currentNormal = player.gravityVector;
					}
					
				}else
				{
					upDir = player.gravityVector;
					player.currentNormal = player.gravityVector;
					if(currentFall < 0)
						currentFall = 0;
				}
				
			}
		}
	}
	
	public override void GroundCollisionStay(Collision collision)
	{
		if(activeState)
		{
			// Resting contact ends the fall only once downward speed has built up and no thrust is
			// active.
			if(currentFall > 0)
			{
				if(CheckGround())
				{
					if(!goingUp)
					{
						player.SetWalk();
					}
				}
			}
		}	
	}
	
	public override void EndBehaviour()
	{
		sputter.Stop();
	}
	#endregion
}
