/*
 * Ground rocket dash. The player runs at Rocket_Controller.runSpeed along a heading that turns
 * toward stick input at runTurnRate, and upDir banks into the turn. Fuel drains while running.
 * Leaving the ground for longer than fallIntime switches to rocketFlyState, empty fuel leads to
 * falling, and releasing the run input leads to walking. CheckSet admits the state only above a
 * fifth of the maximum fuel. Mass is 10 while the state runs and reset to 1 on exit. direction and
 * currentRotationAngles are static and shared by every instance.
 */
using UnityEngine;

public class Rocket_Run_State : CharacterState 
{
	#region Constructor
	public Rocket_Run_State()
	{
		
	}
	#endregion
	#region Attributes
	/// <summary>
	/// Largest bank angle in degrees, reached with full sideways input.
	/// </summary>
	public static float characterRotation = 20f;
	
	public static Vector3 direction;
	public static float currentRotationAngles;
	
	public ParticleSystem smokeParticle;
	
	public CharacterState rocketFlyState; //Substate of state in which the Rocket characther jumps off a cliff.
	
	private float fallTime = 0.0f;	//Amount of time falling
	/// <summary>
	/// Ground contact must be missing for this long before flight starts, so brief bumps keep the
	/// run going.
	/// </summary>
	private float fallIntime = 0.1f; //Time before activating the flying state
	#endregion
	#region Methods
	public override void SetBehaviour()
	{
		direction = moveDir;
		direction.Normalize();
		player.RigidBody.mass = 10;
				
	}
	
	public override void UpdateBehaviour() 
	{
	
		if(activeState)
		{
			#region state exit checks
			if(!CheckGround())
			{
				fallTime += Time.deltaTime*player.speedFactor;
				if(fallTime > fallIntime)
				{
					player.SetState(rocketFlyState);
				}
			}else
			{
				fallTime = 0.0f;
				
			}			
			#endregion
			#region Direction and orientation control
			Vector3 currentInput = GameInput.GetAxisInput(player.currentNormal);
			// Input is flattened onto the ground plane and set to unit length.
			currentInput -= Vector3.Project(currentInput,player.currentNormal);
			currentInput.Normalize();			
			
			// Only the part of the input across the player's facing counts as a turn request.
			Vector3 moveDirection = currentInput - Vector3.Project(currentInput, player.transform.forward);
			
			if(moveDirection.magnitude > moveThreshold)
			{
				// Scales the angle to 0 to 2: input at 90 degrees gives 1, so the heading turns
				// deltaTime * runTurnRate * speedFactor degrees that frame.
				float angle = Vector3.Angle(direction,currentInput)/90;
				
				if(angle > 2)
				{
					angle -= 4;
				}
				angle = Time.deltaTime*Rocket_Controller.runTurnRate*angle*player.speedFactor;

				// The sign of this dot decides which way round currentNormal the heading turns.
				float dot = Vector3.Dot(direction,Vector3.Cross(currentInput,player.currentNormal));
				
				if(dot > 0)
				{
					dot = 1;
				}else
				{
					dot = -1;				
				}
			
			Quaternion rotation =  Quaternion.AngleAxis(dot*angle, player.currentNormal);
			direction  = rotation*direction;

			// Bank is -dot * 20 * sideways magnitude: half sideways input gives 10 degrees.
			currentRotationAngles = -dot*characterRotation*((currentInput - Vector3.Project(currentInput, player.transform.forward)).magnitude/1);
			}else
			{
				currentRotationAngles = 0;
			}
			
			
			
			// Keeps the heading tangent to the current surface after the normal changes.
			direction -= Vector3.Project(direction, player.currentNormal);
			direction.Normalize();

			moveDir = direction;
			upDir = Quaternion.AngleAxis(currentRotationAngles,moveDir)*player.currentNormal;
			
			player.RigidBody.velocity = moveDir*Rocket_Controller.runSpeed*player.speedFactor;
			#endregion
			
			#region collision check for slopes
			// Probes from one frame behind to one frame ahead, raised by the capsule radius along
			// the normal.
			Vector3 finalPoint = CheckCollision(player.transform.position + player.RigidBody.velocity*Time.deltaTime*player.speedFactor+player.CapCollider.radius*player.currentNormal,
			                                    player.transform.position - player.RigidBody.velocity*Time.deltaTime*player.speedFactor+player.GetComponent<CapsuleCollider>().radius*player.currentNormal);
		
		
			if(finalPoint != Vector3.zero)
			{
				Vector3 groundNormalFinal = GetGroundNormal(finalPoint);
				
				// Only surfaces at or beyond maxSlope block the run. Velocity loses its component
				// into the wall when the hit is nearer than the speed; otherwise that component is
				// removed twice, which reflects the velocity.
				if(groundNormalFinal != Vector3.zero && Vector3.Angle(groundNormalFinal,player.gravityVector) >= maxSlope)
				{
					groundNormalFinal -= Vector3.Project(groundNormalFinal,player.currentNormal);
					
					Vector3 groundDirection = finalPoint - player.transform.position;
					
					
					if(groundDirection.magnitude < player.RigidBody.velocity.magnitude)
					{
						player.RigidBody.velocity = player.RigidBody.velocity - Vector3.Project(player.RigidBody.velocity, groundNormalFinal);
					}
					else
					{
						player.RigidBody.velocity = player.RigidBody.velocity - Vector3.Project(player.RigidBody.velocity, groundNormalFinal)*2;
					}
					
				}				
				
			}
			#endregion			
			#region Fuel Control
			Rocket_Controller.Rocket_Fuel -= Time.deltaTime*Rocket_Controller.runFuelConsumption*player.speedFactor;
			
			
			// Fuel is not clamped here; reaching zero or less switches to falling.
			if(Rocket_Controller.Rocket_Fuel <= 0)
			{
				player.SetFall();
			}
			#endregion
			if((!GameInput.IsPressed(new InputButton[] {InputButton.WeaponLeft,InputButton.WeaponRight}) && !GameInput.allowSpecialRunKey)||
				(!GameInput.IsPressed(InputButton.Run) && GameInput.allowSpecialRunKey))
			{
				player.SetWalk();
			}
			
		}
	}
	
	
	public override void GroundCollision(Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts)
		{
				
			Vector3 groundNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
			
			// A walkable contact re-seats the normal and reapplies the bank. A steep one resets
			// the normals, and on first contact also knocks the player down.
			if(Vector3.Angle(groundNormal,player.gravityVector) <= maxSlope)
			{
				player.currentNormal = groundNormal;
				upDir = Quaternion.AngleAxis(currentRotationAngles,moveDir)*player.currentNormal;
			}else
			{
				upDir = player.gravityVector;
				player.currentNormal = player.gravityVector;
				player.SetKnockDown();
			}

		}
	}
	
	public override void GroundCollisionStay(Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts)
		{
			Vector3 groundNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
			
			if(Vector3.Angle(groundNormal,player.gravityVector) <= maxSlope)
			{
				player.currentNormal = groundNormal;
				upDir = Quaternion.AngleAxis(currentRotationAngles,moveDir)*player.currentNormal;
			}else
			{
				upDir = player.gravityVector;
				player.currentNormal = player.gravityVector;
			}
			
		}
	}
	
	public override bool CheckSet()
	{
		// With a maximum fuel of 100, entry needs more than 20.
		if(Rocket_Controller.Rocket_Fuel > Rocket_Controller.Max_Rocket_Fuel/5f)
			return true;
		return false;
	}
	
	public override void EndBehaviour()
	{
		foreach(ParticleSystem particle in particles)
		{
			// Stops each particle system and, with true, its child systems.
			particle.Stop(true);
		}
		player.RigidBody.mass = 1;
	}
	
	#endregion
}
