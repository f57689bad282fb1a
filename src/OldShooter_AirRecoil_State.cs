/*
 * Drives an airborne recoil. Each update sets the velocity from two parts: one backward along
 * moveDir and one along upDir. Both parts are scaled by the same curve, sampled at the fraction of
 * the duration that has elapsed. SetBehaviour points upDir along player.gravityVector. On touching
 * ground, the impact speed along gravityVector decides between fall recovery and walking.
 */
using UnityEngine;

public class OldShooter_AirRecoil_State : CharacterState {
	public float downSpeed = 10f;
	public float horizontalSpeed = 10f;

	public AnimationCurve speedCurve;

	private Vector3 upV;
	public override void SetBehaviour ()
	{
			upV = upDir; 
		upDir = player.gravityVector;
	}

	public override void UpdateBehaviour ()
	{
			if(activeState)
			{
				moveDir.Normalize();
			// Both terms read the curve at currentTimeInOperation/duration. For example, halfway
			// through, with a curve value of 0.8 and horizontalSpeed 10, the backward part has
			// magnitude 8 times speedFactor, because moveDir was normalized first.
			player.RigidBody.velocity = -moveDir * horizontalSpeed * player.speedFactor*speedCurve.Evaluate(currentTimeInOperation/(float)duration) + upDir * downSpeed * player.speedFactor*speedCurve.Evaluate(currentTimeInOperation/(float)duration);
					
			}
	}
	/// <summary>
	/// Reached only if the duration runs out with no landing; the player is handed to the fall
	/// state facing transform.forward.
	/// </summary>
	public override void SetEndState ()
	{
		upDir = player.gravityVector;
		moveDir = player.transform.forward;
		player.SetFall();
	}
	
	
	public override void GroundCollision (Collision collision) 
	{
		
		foreach(ContactPoint i in collision.contacts)
		{
			// The ground test runs once for each contact point. The ground normal is sampled from
			// that contact's point toward a spot half an up-vector above the character's pivot.
			if(CheckGround())
			{
					Vector3 normal = GetGroundNormal(i.point, this.transform.position + this.transform.up/2f);
					upDir = player.gravityVector;
					player.currentNormal = normal;
					//check for recovery
					if(Vector3.Project(collision.relativeVelocity, player.gravityVector).magnitude > CharacterState.fallRecoverySpeedLimit)
					{
						player.SetFallRecovery();
					}
					else
					{
						player.SetWalk();
					}
			}
		}
	}
	
	/// <summary>
	/// Same landing handling as GroundCollision, repeated while the contact persists. A landing not
	/// caught on first touch still ends the recoil here.
	/// </summary>
	public override void GroundCollisionStay(Collision collision) 
	{	
		foreach(ContactPoint i in collision.contacts)
		{
			if(CheckGround())
			{
				Vector3 normal = GetGroundNormal(i.point, this.transform.position + this.transform.up/2f);
					upDir = player.gravityVector;
					player.currentNormal = normal;
					
					if(Vector3.Project(collision.relativeVelocity, player.gravityVector).magnitude > CharacterState.fallRecoverySpeedLimit)
					{
						player.SetFallRecovery();
					}
					else
					{
						player.SetWalk();
					}
			}
		}
	}
}
