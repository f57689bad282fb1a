/*
 * One-frame launch: it adds rocketUpSpeed along gravityVector, or, if a probe finds a surface
 * within one frame's travel, steers the velocity toward that point instead, and in either case
 * switches straight to falling. It also clears canDoubleJump on a Telly_Controller component when
 * one is present.
 */
using UnityEngine;

public class Rocket_Jump_State : CharacterState 
{
	#region Constructor
	public Rocket_Jump_State()
	{
		
	}
	#endregion
	#region Attributes
	private float rocketUpSpeed = 5f;
	#endregion
	#region Methods
	public override void SetBehaviour()
	{
		if(GetComponent<Telly_Controller>())
		{
			GetComponent<Telly_Controller>().canDoubleJump = false;
		}
	}
	
	public override void UpdateBehaviour() 
	{
		if(activeState)
		{
			
			Vector3 velocity =  player.RigidBody.velocity + player.gravityVector*(rocketUpSpeed)*player.speedFactor;
			// The probe reaches one frame of travel plus groundSkinCheck: at speed 5 and 60 frames
			// per second, that is about 0.083 plus the skin.
			float speed = velocity.magnitude*Time.deltaTime+groundSkinCheck;
			Vector3 skinCollisionPoint = Vector3.zero;
			
			velocity.Normalize();
			velocity *= speed;
			
			skinCollisionPoint = CheckCollision(player.transform.position+player.transform.up + velocity,player.transform.position+player.transform.up+player.transform.up/2);
			
			// CheckCollision returning Vector3.zero is read as no hit.
			if(skinCollisionPoint != Vector3.zero)
			{
				player.RigidBody.velocity =skinCollisionPoint-player.model.transform.position;
			}
			else
			{
				player.RigidBody.velocity =  player.RigidBody.velocity + player.gravityVector*(rocketUpSpeed)*player.speedFactor;
			}	
			player.SetFall();
		}
	}
	
	public override void UpdateAnimation() 
	{
		
	}
	#endregion
}
