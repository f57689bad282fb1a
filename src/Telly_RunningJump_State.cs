/*
 * Runs a running jump with a fixed arc. Velocity is moveDir × forwardVelocity plus jumpUpDir ×
 * (verticalUpSpeed − currentGravity). currentGravity grows at verticalUpSpeed / jumpLength per
 * second and is capped so the descent tops out at fallSpeed. Once currentGravity exceeds
 * fallSpeed, forward speed bleeds away. The jump and fall clips switch on currentGravity. After
 * 0.1 s, a ground contact leads to run or fall recovery, and any other contact leads to hit
 * particles and knock-down.
 */
using UnityEngine;

public class Telly_RunningJump_State : CharacterState 
{
   
	#region Attributes

	#region Expossed attributes
	//Falling Speed
	public float fallLength = 0.3f;
	public float fallSpeed = 30;

	//horizontal speed
	public float horizontalSpeed;
	public float jumpLength;

	//vertical up speed
	public float verticalUpSpeed = 60;
	
	//particles to show where i hit the ground
	public ParticleSystem hitParticles;
	#endregion

	#region SFX

	[Header("SFX")]
	public AudioClip[] hitGroundGrass;
	public AudioClip[] hitGroundWater;
	public AudioClip[] hitGroundConcrete;

	#endregion

	float verticalGravity;
	float currentGravity;

	float forwardVelocity;

	Vector3 jumpUpDir;


	float croosSpeed = 0.6f;

	#endregion

	#region Unity Scripting Functions

	#endregion

	#region Class Implementations

	public override void SetBehaviour()
	{
		jumpUpDir = player.currentNormal;
		upDir = player.gravityVector;

		// With verticalUpSpeed 60 and jumpLength 0.5 the rate is 120/s, so the vertical part
		// reaches zero after 0.5 s at speedFactor 1.
		verticalGravity = verticalUpSpeed/jumpLength;
		currentGravity = 0;

		forwardVelocity = horizontalSpeed;
	}

	public override void UpdateBehaviour()
	{
		if(activeState)
		{

			float changeInGravity = Time.deltaTime*verticalGravity * player.speedFactor;

			if(currentGravity > fallSpeed)
			{
				// Forward speed loses an eighth of this frame's gravity step and is clamped at
				// zero.
				forwardVelocity -= changeInGravity/8;

				if(forwardVelocity < 0)
				{
					forwardVelocity = 0;
				}
			}

			currentGravity += changeInGravity;



			player.RigidBody.velocity =  moveDir * forwardVelocity * player.speedFactor + jumpUpDir * verticalUpSpeed * player.speedFactor - jumpUpDir*currentGravity * player.speedFactor;

			// With the defaults, the cap is 60 + 30 = 90, giving a net descent of 30 along
			// jumpUpDir.
			if(currentGravity > verticalUpSpeed+fallSpeed)
			{
				currentGravity = verticalUpSpeed+fallSpeed;
			}


			// The fall clip starts once currentGravity exceeds half of fallSpeed (15 by default),
			// which is still while rising.
			if(currentGravity*2 > fallSpeed)
			{
				if(!player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					
					animationsSpeeds[1] = animationLoops * animations[1].length / fallLength;
					
					player.model_animation[animations[1].name].speed = animationsSpeeds[1] * player.speedFactor;
					
					// This crossfade uses croosSpeed (0.6) rather than crossFadeSpeed.
					player.model.GetComponent<Animation>().CrossFade(animations[1].name, croosSpeed * (1 / player.speedFactor));

				}
			}else
			{

				if(!player.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{

					animationsSpeeds[0] = animationLoops * animations[0].length / jumpLength;

					player.model_animation[animations[0].name].speed = animationsSpeeds[0] * player.speedFactor;

					player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1 / player.speedFactor));

				}
			}

		}
	}

	void LateUpdate()
	{

	}
	
	public override void GroundCollision(Collision collision)
    {

		// Contacts in the first 0.1 s are ignored, so the take-off ground does not end the jump.
		if(currentTimeInOperation > 0.1f)
		{
			foreach (ContactPoint contact in collision.contacts) {

				if(CheckGround())
				{
					Vector3 groundNormal = GetGroundNormal(contact.point, transform.position + transform.up / 2);

					upDir = player.gravityVector;
					player.currentNormal = player.gravityVector;

					// Landing faster than fallRecoverySpeedLimit along gravityVector leads to fall
					// recovery; otherwise the character goes back to running.
					if(Vector3.Project(collision.relativeVelocity, player.gravityVector).magnitude > fallRecoverySpeedLimit)
					{

						player.SetFallRecovery();
					}
					else
					{
						player.SetRun();
					}

				}else
				{
					// A contact that fails the ground check moves the particles to the contact
					// point and replays them, then triggers knock-down.
					hitParticles.transform.position = contact.point;
					hitParticles.Clear();
					hitParticles.Simulate(0.0005f, true);
					hitParticles.Play();

					hitParticles.enableEmission = true;

					upDir = player.gravityVector;
					player.currentNormal = player.gravityVector;
					player.SetKnockDown();

				}



			}
		}
	}

	public override void GroundCollisionStay(Collision collision)
	{
		if(activeState)
		{
			// A staying contact counts as landing only after the apex, when currentGravity is past
			// verticalUpSpeed.
			if(currentGravity > verticalUpSpeed)
			{
				if(CheckGround())
				{
					player.SetRun();
				}
			}
		}
	}


	public override void PlayStartSound()
	{
		// Picks a landing clip set by ground tag, once per start. Anything unmatched goes to the
		// base sound.
		if (!hasPlayedStart && hitGroundGrass != null && player.lastGroundTouched == "Ground_Grass")
		{
			hasPlayedStart = true;
			PlaySound(player.audioSource, hitGroundGrass, StartAudio);
		}
		else if (!hasPlayedStart && hitGroundWater != null && player.lastGroundTouched == "Ground_Water")
		{
			hasPlayedStart = true;
			PlaySound(player.audioSource, hitGroundWater, StartAudio);
		}
		
		else if (!hasPlayedStart && hitGroundConcrete != null && player.lastGroundTouched == "Ground_Concrete")
		{
			hasPlayedStart = true;
			PlaySound(player.audioSource, hitGroundConcrete, StartAudio);
		}
		else
		{
            base.PlayStartSound();

		}
	}

	#endregion
}
