/*
 * Landing recovery state that holds the player still for its duration and then returns to walk.
 * Ground contacts within maxSlope update the current normal. The start sound is chosen from the
 * grass, water or concrete clip sets by the name of the last ground touched, with the base sound
 * as fallback.
 */
using UnityEngine;

public class Telly_FallRecovery_State : CharacterState {

	public AudioClip[] hitGroundGrass;

	public AudioClip[] hitGroundWater;

	public AudioClip[] hitGroundConcrete;

	public override void SetBehaviour () {
		player.RigidBody.velocity = Vector3.zero;
	}
	
	public override void UpdateBehaviour () {
		player.RigidBody.velocity = Vector3.zero;
	}

	public override void GroundCollision(Collision collision) {
		foreach(ContactPoint contact in collision.contacts) {
			if(Vector3.Angle(contact.normal, player.gravityVector) <= maxSlope) {
				player.currentNormal = contact.normal;
				upDir = player.gravityVector;
			}
		}
	}

	public override void SetEndState() {
		player.SetWalk();
	}

	public override void PlayStartSound()
	{
		// Each branch sets hasPlayedStart, so later calls in this state skip to the base sound.
		if(!hasPlayedStart && hitGroundGrass != null && player.lastGroundTouched == "Ground_Grass")
		{
			hasPlayedStart = true;
			PlaySound(player.audioSource, hitGroundGrass, StartAudio);
		}
		else if(!hasPlayedStart && hitGroundWater != null && player.lastGroundTouched == "Ground_Water")
		{
			hasPlayedStart = true;
			PlaySound(player.audioSource, hitGroundWater, StartAudio);
		}
		else if(!hasPlayedStart && hitGroundConcrete != null && player.lastGroundTouched == "Ground_Concrete")
		{
			hasPlayedStart = true;
			PlaySound(player.audioSource, hitGroundConcrete, StartAudio);
		}
		else
			base.PlayStartSound ();
	} 
}
