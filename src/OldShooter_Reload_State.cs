/*
 * Holds the player in place while reloading. Once currentTimeInOperation reaches reloadPoint of
 * the duration, it calls Reload on the OldShooter_Controller once and plays the particle effect.
 * Leaving the ground sends the player into a fall; otherwise the state ends in walking.
 */
using UnityEngine;

public class OldShooter_Reload_State : CharacterState
    {
			private bool hasReloaded;
			
			public ParticleSystem noAmmoParticles;
			
			/// <summary>
			/// The fraction of the duration at which bullets refill. For example, 0.8 of a 1-second
			/// duration refills at 0.8 s, and leaving the state before then refills nothing.
			/// </summary>
			public float reloadPoint = 0.8f;
			
	    public override void SetBehaviour ()
		{
			moveDir.Normalize();
			// Reset on entry so each reload refills only once.
			hasReloaded = false;
		}
		
		
		
	public override void UpdateBehaviour ()
	{
		if(activeState)
		{
			player.RigidBody.velocity = Vector3.zero;
			if(!CheckGround())
			{
				player.SetFall();
			}
			
			if(!hasReloaded && currentTimeInOperation >= (float)duration*reloadPoint)
			{
				GetComponent<OldShooter_Controller>().Reload();
				noAmmoParticles.Simulate(0.0005f, true);
				noAmmoParticles.Play();
				hasReloaded = true;
			}
		}
	}
	
	public override void SetEndState ()
	{
		player.SetWalk();
	}
	
	
	/// <summary>
	/// Ground contacts within maxSlope degrees of gravityVector set currentNormal to the normal
	/// sampled under the character.
	/// </summary>
	public override void GroundCollision (Collision collision) 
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
