/*
 * Runs the laser reload action. The player stands still, or falls if there is no ground. Partway
 * through, the shot type switches once, with a particle burst, and the state ends in walking.
 */
using UnityEngine;

public class Laser_Reload_State : CharacterState {
	public float reloadPoint = 0.8f;
	public ParticleSystem noAmmoParticles;

	private bool hasReloaded;

	public override void SetBehaviour ()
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

			// With duration 1.2 and reloadPoint 0.8, the switch happens at 0.96 s. hasReloaded
			// keeps it to once per entry.
			if(!hasReloaded && currentTimeInOperation >= duration*reloadPoint){
				GetComponent<Laser_Controller>().Reload();
				// The particle system is restarted at a tiny time before playing, so the burst
				// starts fresh.
				noAmmoParticles.Simulate(0.0005f,true);
				noAmmoParticles.Play();
				hasReloaded = true;
			}          
        }
    }

	public override void SetEndState ()
	{
		CharacterState.player.SetWalk();
	}

    public override void GroundCollision(Collision collision)
    {
        Vector3 tempNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2.0f);
        foreach (ContactPoint hit in collision.contacts)
        {
            // The ground normal is resampled only when a contact is shallow enough to stand on.
            if (Vector3.Angle(hit.normal, CharacterState.player.gravityVector) <= maxSlope)
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = tempNormal;
            }
        }
    }

    public override void GroundCollisionStay(Collision collision)
    {
        Vector3 tempNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2.0f);
        foreach (ContactPoint hit in collision.contacts)
        {
            if (Vector3.Angle(hit.normal, CharacterState.player.gravityVector) <= maxSlope)
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = tempNormal;
            }
        }
    }
}
