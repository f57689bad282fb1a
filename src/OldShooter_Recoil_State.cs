/*
 * Pushes the grounded player backward after a shot. Each update flattens moveDir against
 * currentNormal and sets the velocity opposite to it, scaled by recoilSpeed and by a curve over
 * the elapsed fraction of the duration. When the state ends, the player returns to walking.
 */
using UnityEngine;

public class OldShooter_Recoil_State : CharacterState
{
    public float recoilSpeed = 10f;
	public AnimationCurve recoilCurve;
	
	public override void SetBehaviour ()
	{
		moveDir.Normalize();
	}
	
	public override void UpdateBehaviour ()
	{
		if(activeState)
		{
			// Flattening on every update keeps the push along the ground even after currentNormal
			// changes on a slope.
			moveDir -= Vector3.Project(this.moveDir, player.currentNormal);
			moveDir.Normalize();
			player.RigidBody.velocity = -moveDir * recoilSpeed * player.speedFactor*recoilCurve.Evaluate(currentTimeInOperation/(float)duration);
		}
	}

	public override void SetEndState ()
	{
		player.SetWalk();
	}
	
	
	public override void GroundCollision (Collision collision) 
	{
		// The normal is sampled below the character's own position, not at a contact point. It is
		// applied only if some contact normal lies within maxSlope degrees of gravityVector.
		Vector3 normal = GetGroundNormal(this.transform.position, this.transform.position + this.transform.up/2f);
		
		foreach(ContactPoint i in collision.contacts)
		{
			if(Vector3.Angle(i.normal, 
				player.gravityVector) <= CharacterState.maxSlope)
			{
					upDir = player.gravityVector;
					player.currentNormal = normal;
			}
		}
	}
	
	/// <summary>
	/// Repeats the GroundCollision handling for as long as the contact lasts.
	/// </summary>
	public override void GroundCollisionStay(Collision collision) 
	{	
		Vector3 normal = GetGroundNormal(this.transform.position, this.transform.position + this.transform.up/2f);
		
		foreach(ContactPoint i in collision.contacts)
		{
			if(Vector3.Angle(i.normal, 
				player.gravityVector) <= CharacterState.maxSlope)
			{
					upDir = player.gravityVector;
					player.currentNormal = normal;
			}
		}
	}
}
