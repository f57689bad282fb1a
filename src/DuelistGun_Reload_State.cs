/*
 * Reload state that holds the player still, switches to falling when the ground is lost, and
 * reloads the duelist gun once at reloadPoint of the duration before returning to walk.
 */
using UnityEngine;

public class DuelistGun_Reload_State : CharacterState
{
	public float reloadPoint = 0.8f;
	public ParticleSystem noAmmoParticles;
	/// <summary>
	/// Limits the reload to once per entry into the state; SetBehaviour clears it.
	/// </summary>
	bool hasReloaded;
	public override void SetBehaviour()
	{
		
		moveDir.Normalize();
		hasReloaded = false;

	}

	public override void UpdateBehaviour()
	{
		if (activeState)
		{
			CharacterState.player.RigidBody.velocity = Vector3.zero;
			if (!CheckGround())
			{
				CharacterState.player.SetFall();
			}
			
			// With duration 1 and reloadPoint .8, the reload fires on the first update at or after
			// .8.
			if (!hasReloaded && currentTimeInOperation >= duration * reloadPoint)
			{
				this.GetComponent<DuelistGun_Controller>().Reload();
				
				noAmmoParticles.Simulate(0.0005F, true);
				noAmmoParticles.Play();
				
				hasReloaded = true;
			}
		}
	}


	public override void SetEndState()
	{
		CharacterState.player.SetWalk();
	}
	
	public override void GroundCollision(Collision collision)
	{
		Vector3 collisionNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2f);
		
		foreach (ContactPoint contact in collision.contacts)
		{
			// Contacts within maxSlope degrees of gravityVector count as ground: they set upDir
			// and take the normal from GetGroundNormal, not the contact's own normal.
			if (Vector3.Angle(contact.normal, CharacterState.player.gravityVector) <= maxSlope)
			{
				upDir = CharacterState.player.gravityVector;
				CharacterState.player.currentNormal = collisionNormal;
			}
		}
	}
	
	public override void GroundCollisionStay(Collision collision)
	{
		// Contacts that persist are handled the same way as in GroundCollision.
		Vector3 collisionNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2f);
		foreach (ContactPoint contact in collision.contacts)
		{
			if (Vector3.Angle(contact.normal, CharacterState.player.gravityVector) <= maxSlope)
			{
				upDir = CharacterState.player.gravityVector;
				CharacterState.player.currentNormal = collisionNormal;
			}
		}
	}
}
