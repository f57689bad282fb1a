/*
 * Runs the grounded shield-up movement state. SetBehaviour zeroes velocity, loads the shield's
 * move speed and pushes a locking camera state, which EndBehaviour releases. While the state is
 * active, each update turns stick input into a velocity kept in the ground plane. It accelerates
 * toward the input, brakes with drag when there is none, and caps speed at the shield's move
 * speed. It also deflects off steep walls found by a short collision sweep, and hands over to the
 * fall state after a brief time off the ground. Animation switches between a move clip scaled by
 * speed and an idle clip.
 */
using UnityEngine;

public class AmericanShieldBlockState : CharacterState {
	
	private Vector3 currentVelocity = Vector3.zero;

	public LaunchableWeaponController launcher;
	public LockingCamera_CameraState state;

	public float characterMoveSpeed = 10f;
	public float acceleration = 20f;
	public float drag = 20f;

	private bool moving;

	private float velMagnitude;

	bool waspressed = true;

	private float downwardsSpeed = 0.2f;

	public static float targetAngle = 75f; 
	public static float targetDistance = 3f;
	public static float lockTargetDistance = 10f;
	
	private bool inLock = false;
	private Enemy_CharacterController target;
	private float fallIntime = 0.075f;
	private float fallTime = 0.1f;


	public float idleLoops = 1;

	public override bool CheckSet ()
	{
		return launcher.canLaunch && CheckGround() && base.CheckSet();
	}

	public override void SetBehaviour ()
	{
		ActivateBlockers();
		GetComponent<AmericanShield>().wasShieldUp = false;
		// Zeroing velocity first means currentVelocity below starts at zero, with no speed carried
		// in from the previous state.
		CharacterState.player.RigidBody.velocity = Vector3.zero;
		CharacterState.player.currentNormal = CharacterState.player.gravityVector;
		currentVelocity = CharacterState.player.RigidBody.velocity - Vector3.Project(CharacterState.player.RigidBody.velocity,CharacterState.player.currentNormal);
		characterMoveSpeed = GetComponent<AmericanShield>().GetMoveSpeed();
		target = null;
		inLock = false;
		waspressed = true;
		CameraController._instance.SetState(state);
		state.SetUpIndicator();
	}
	
	public override void EndBehaviour ()
	{
		base.EndBehaviour ();
		CameraController._instance.ReleaseState();
		DeActivateBlockers();
		state.RemoveIndicator();
	}

	public override void UpdateBehaviour ()
	{
		if(activeState){
			//BLOCKSTUFF
			state.SetUpIndicator();
			if(GetComponent<AmericanShield>().inlock){
				inLock = true;
			}

			waspressed = GameInput.IsPressed(InputButton.AttackHard);
			//STATE-ROUTINE
			if(!CheckGround()){
				fallTime += Time.deltaTime * CharacterState.player.speedFactor;
				// A short grace time (0.075 scaled seconds) lets small bumps pass without leaving
				// the state. Landing again resets fallTime to 0.
				if(fallTime>fallIntime){
					CharacterState.player.SetFall();
					upDir = CharacterState.player.gravityVector;
				}
			}else{
				fallTime = 0;
			}
			upDir = CharacterState.player.gravityVector;

			// Removes any part of the velocity along the ground normal, so only in-plane motion
			// builds up.
			currentVelocity -= Vector3.Project(currentVelocity, CharacterState.player.currentNormal);
			Vector3 localvel = GameInput.GetAxisInput(CharacterState.player.gravityVector) *  acceleration * Time.deltaTime * CharacterState.player.speedFactor;
			// Input this small counts as no input. The state then brakes instead of steering.
			if(localvel.magnitude<0.05f){
				moving = false;
				CharacterState.player.RigidBody.velocity = Vector3.zero;
				moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
				moveDir.Normalize();
				Vector3 dragVelocity = -currentVelocity;
				dragVelocity.Normalize();
				// Drag removes a fixed amount per frame. With drag 20, a frame of 0.02 s and
				// speedFactor 1, that is 0.4. A current speed of 0.3 snaps to zero instead of
				// reversing.
				dragVelocity = dragVelocity * drag * Time.deltaTime * CharacterState.player.speedFactor;
				if(dragVelocity.magnitude>currentVelocity.magnitude){
					currentVelocity = Vector3.zero;
				}else{
					currentVelocity += dragVelocity;
				}
			}else{
				moving = true;
				moveDir = localvel - (Vector3.Dot(localvel,CharacterState.player.currentNormal)*CharacterState.player.currentNormal);
				// Old velocity is kept at a factor from 0.8 to 1.0, set by its angle to the input.
				// At 90° the factor is 0.8, and at 0° or 180° it is 1.0. Side input therefore
				// bleeds off sideways momentum faster.
				currentVelocity = currentVelocity* ((0.8f + (0.2f * (Mathf.Abs((90 - Vector3.Angle(moveDir, currentVelocity))/90)))))  +moveDir * localvel.magnitude;
				// Caps the speed at the shield's move speed, which scales with speedFactor.
				if(currentVelocity.magnitude >characterMoveSpeed * CharacterState.player.speedFactor){
					currentVelocity.Normalize();
					currentVelocity = currentVelocity * characterMoveSpeed * CharacterState.player.speedFactor;
				} 
			}
			// A small constant push along the ground normal is added. It is subtracted because
			// currentNormal is set from gravityVector, and it keeps the character pressed onto the
			// surface.
			CharacterState.player.RigidBody.velocity = currentVelocity - downwardsSpeed * CharacterState.player.currentNormal * CharacterState.player.speedFactor; 
			
			if(moveDir==Vector3.zero){
				moveDir = transform.forward;
			}
			
			//CHECK COLLISION AHEAD
			Vector3 velocity = CharacterState.player.RigidBody.velocity;
			// Sweeps a segment one frame ahead of and behind the player, raised by the capsule
			// radius so it clears the ground.
			Vector3 collision = CheckCollision(CharacterState.player.transform.position+velocity* Time.deltaTime * CharacterState.player.speedFactor + CharacterState.player.CapCollider.radius * CharacterState.player.currentNormal, CharacterState.player.transform.position-velocity* Time.deltaTime * CharacterState.player.speedFactor + CharacterState.player.GetComponent<CapsuleCollider>().radius * CharacterState.player.currentNormal);
			if(collision != Vector3.zero){
				Vector3 otherNormal = GetGroundNormal(collision);
				// Only surfaces steeper than maxSlope count as walls. Their normals are flattened
				// into the ground plane first.
				if(otherNormal!=Vector3.zero && Vector3.Angle(otherNormal, CharacterState.player.gravityVector) >= CharacterState.maxSlope){
					otherNormal -= Vector3.Project(otherNormal,CharacterState.player.currentNormal);
					// When the hit point is nearer than the velocity's length, the velocity into
					// the wall is removed. Otherwise it is removed twice, which reflects it.
					if((collision- CharacterState.player.transform.position).magnitude < velocity.magnitude){
						CharacterState.player.RigidBody.velocity = velocity - Vector3.Project(velocity, otherNormal);
					}else{
						CharacterState.player.RigidBody.velocity = velocity - Vector3.Project(velocity, otherNormal)*2;
					}
				}
			}

		
		}
	}

	public override void UpdateAnimation ()
	{
		if(activeState){
			// The move clip's playback rate follows how near the current speed is to the cap.
			float velProportion = CharacterState.player.RigidBody.velocity.magnitude/characterMoveSpeed;
			float moveSpeed = animationLoops * animations[0].length / duration;
			if(moveSpeed < 0)
				moveSpeed*=-1;

			CharacterState.player.model_animation[animations[0].name].speed = moveSpeed*velProportion * CharacterState.player.speedFactor ;
			CharacterState.player.model_animation[animations[1].name].speed = CharacterState.player.speedFactor * idleLoops;
			if(moving){
				if(!CharacterState.player.model.GetComponent<Animation>().IsPlaying(animations[0].name))
					CharacterState.player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed* (1/CharacterState.player.speedFactor));
			}else{
				if(!CharacterState.player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
					CharacterState.player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed* (1/CharacterState.player.speedFactor));
			}
		}
	}

	public override void GroundCollision (Collision collision)
	{
		// On contact, the ground normal is resampled from the body's position and half its up
		// vector. It is applied only when a contact is shallow enough to stand on.
		Vector3 tempNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2.0f);
		foreach (ContactPoint hit in collision.contacts)
		{
			if (Vector3.Angle(hit.normal, CharacterState.player.gravityVector) <= CharacterState.maxSlope)
			{
				upDir = CharacterState.player.gravityVector;
				CharacterState.player.currentNormal = tempNormal;
			}
		}
	}

	public override void GroundCollisionStay (Collision collision)
	{
		Vector3 tempNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2.0f);
		foreach (ContactPoint hit in collision.contacts)
		{
			if (Vector3.Angle(hit.normal, CharacterState.player.gravityVector) <= CharacterState.maxSlope)
			{
				upDir = CharacterState.player.gravityVector;
				CharacterState.player.currentNormal = tempNormal;
			}
		}
	}

	public override void GroundCollisionExit (Collision collision)
	{
	}

	public override void PlaySteps ()
	{
		if(moving){
			animationToCheck = 0;
		}
		base.PlaySteps ();
	}


}
