/*
 * Flight state for the rocket character. After a short delay, flight input yaws, rolls and pitches
 * the player; without input the player eases back toward level. Each frame velocity is flySpeed
 * along the heading plus upwardsSpeed along the player's up. Fuel in Rocket_Controller drains all
 * the time, and running out or releasing the required buttons drops into falling. Collisions bend
 * the heading or knock the player down.
 */
using UnityEngine;

public class Rocket_Fly_State : CharacterState 
{
	#region Constructor
	public Rocket_Fly_State()
	{
		
	}
	#endregion
	#region Attributes
	private Vector3 previousPosition;
	public float flySpeed = 50;
	public float yawSpeed = 60;
	public float pitchSpeed = 50;
	public float upwardsSpeed = 5;
	private float wantedRotSpeed = 10;
	private float recoveryRotSpeed = 5;
	public float fuelConsumption = 0.1f;
	public float timeToControl = 0.3f;
	
	private float collisionAngleThreshold = 25;
	private float maxPitchAngle = 50;
	private float knockdownAngle = 45;
	/// <summary>
	/// True when the state began without Jump held; that stops Jump not being held from ending the
	/// flight.
	/// </summary>
	private bool ignoreJumpCancel;
	
	public ParticleSystem sputter;
	public ParticleSystem hitParticles;
	
	#endregion
	#region Methods
	void Start()
	{
		
	}
	
	public override void SetBehaviour()
	{
		player.currentNormal= player.gravityVector;
		if(!GameInput.IsPressed(InputButton.Jump))
			ignoreJumpCancel = true;
		else
			ignoreJumpCancel = false;
	}
	public override void UpdateBehaviour() 
	{
		if(activeState)
		{
			
			previousPosition = player.transform.position + upDir*0.5f*player.speedFactor;
			Rocket_Controller.Rocket_Fuel -= Rocket_Controller.flyFuelConsumption*Time.deltaTime*player.speedFactor;
			// Falls only once fuel goes below zero, after clamping it to zero.
			if(Rocket_Controller.Rocket_Fuel < 0)
			{
				
				Rocket_Controller.Rocket_Fuel = 0;
				player.SetFall();
			}
			else
			{
				// For the first timeToControl seconds (0.3 by default), there is no steering or
				// levelling and the entry heading is kept.
				if(currentTimeInOperation > timeToControl)
				{
					Vector2 flightInput = GameInput.GetFlightInput();					
					if(flightInput.magnitude > 0.1f)
					{
						Vector3 newDirection = moveDir;
						Vector3 newUp = upDir;
						
						// Each angle is input times flyTurnRate * 2 * speedFactor degrees per
						// frame: yaw about the player's up, opposite roll about forward, pitch
						// about -right.
						Quaternion rotationY = Quaternion.AngleAxis(flightInput.x*Rocket_Controller.flyTurnRate*2*player.speedFactor,player.transform.up);
						Quaternion rotationZ = Quaternion.AngleAxis(-flightInput.x*Rocket_Controller.flyTurnRate*2*player.speedFactor,player.transform.forward);
						Quaternion rotationX = Quaternion.AngleAxis(-flightInput.y*Rocket_Controller.flyTurnRate*2*player.speedFactor,-player.transform.right);
						
						// Yaw turns only the heading and roll turns only the up vector; pitch
						// turns both.
						newDirection = rotationY*newDirection;
						newUp = rotationZ *newUp;
						
						newUp = rotationX *newUp;
						newDirection = rotationX *newDirection;	
						
						rotationY = Quaternion.LookRotation(newDirection,newUp);
						player.transform.rotation = rotationY;
						upDir = newUp;
						player.currentNormal = newUp;
						moveDir = newDirection;
					}else
					{
						// With no input, the heading is flattened against gravityVector and the
						// rotation is lerped toward upright at recoveryRotSpeed; the state vectors
						// are then read back from the transform.
						Vector3 wantedMove =  moveDir - Vector3.Project(moveDir, player.gravityVector);
						Quaternion desiredRotation = Quaternion.LookRotation(wantedMove,player.gravityVector);
						player.transform.rotation = Quaternion.Lerp(player.transform.rotation,desiredRotation,recoveryRotSpeed*Time.deltaTime*player.speedFactor);
						upDir = player.transform.up;
						player.currentNormal = player.transform.up;
						moveDir =player.transform.forward;
					}

				}
				// Re-orthonormalises the vectors so the forward speed and the upward drift act on
				// perpendicular axes.
				Vector3.OrthoNormalize(ref moveDir,ref upDir);
				player.RigidBody.velocity = (moveDir*Rocket_Controller.flySpeed*player.speedFactor + upDir*upwardsSpeed*player.speedFactor);
				

			}
			
			// Ends the flight if Jump is released (unless ignored), or if the run input is
			// released. With allowSpecialRunKey off, the run input is the weapon buttons; with it
			// on, it is the Run button.
			if((!GameInput.IsPressed(InputButton.Jump) && !ignoreJumpCancel )||(!GameInput.IsPressed (new InputButton[] {InputButton.WeaponLeft,InputButton.WeaponRight}) && !GameInput.allowSpecialRunKey)||
				(!GameInput.IsPressed (InputButton.Run) && GameInput.allowSpecialRunKey))
			{
				
				player.SetFall();
			}
		}
	}
	
	public override void UpdateAnimation() 
	{
		
	}
	
	public override void GroundCollision(Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts)
		{
			
			Vector3 groundNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
			// Glancing contacts slide the heading along the ground. Head-on contacts re-seat the
			// normal on a walkable slope, and knock the player down on a steeper one.
			if(Vector3.Angle(contact.normal,-moveDir) > knockdownAngle)
			{
				moveDir = moveDir - Vector3.Project(moveDir,groundNormal);
			}
			else
			{
				if(Vector3.Angle(groundNormal,player.gravityVector) <= maxSlope)
				{
					player.currentNormal = groundNormal;
				}
				else
				{
					upDir = player.gravityVector;
					player.currentNormal = player.gravityVector;
					player.SetKnockDown();
				}
			}

		}
		
	}
	
	public override void GroundCollisionStay(Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts)
		{
				
			Vector3 groundNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
			
			if(Vector3.Angle(contact.normal,-moveDir) > knockdownAngle)
			{
				moveDir = moveDir - Vector3.Project(moveDir,groundNormal);
			}
			else
			{
				if(Vector3.Angle(groundNormal,player.gravityVector) <= maxSlope)
				{
					player.currentNormal = groundNormal;
				}
				else
				{
					upDir = player.gravityVector;
					player.currentNormal = player.gravityVector;
					player.SetKnockDown();	
				}
			}
		}
	}
	#endregion
}
