/*
 * Boots fall state: horizontal air control with acceleration, drag and a speed cap is combined
 * each frame with a curve-driven downward speed; landing chooses fall recovery or walking by
 * impact speed, and enemy contact deals fall damage and bounces into a jump.
 */
using UnityEngine;

public class ItalianBoots_Fall_State : CharacterState
{
		public AnimationCurve fallCurve;
		Vector3 currentVelocity = Vector3.zero;
		public float airMoveSpeed = 10;
		public float acceleration = 20, drag = 20;
		public float fallSpeedMagnitude = 14;
		public float fallduration = 1;
		
		public override void SetBehaviour ()
		{
				GetComponent<ItalianBoots_Controller>().SetDamage ();					

				CharacterState.player.currentNormal = CharacterState.player.gravityVector;
				upDir = CharacterState.player.gravityVector;
				// Only the horizontal part of the entry velocity is kept; currentNormal was just
				// set to the gravity vector, so this strips the vertical part.
				currentVelocity = CharacterState.player.RigidBody.velocity - Vector3.Project (
						CharacterState.player.RigidBody.velocity, CharacterState.player.currentNormal);
		}
		
		public override void UpdateBehaviour ()
		{
				if (activeState) {
			
						upDir = CharacterState.player.gravityVector;
						currentVelocity -= Vector3.Project (currentVelocity, CharacterState.player.gravityVector);
			
						// Input is already a per-frame velocity change: acceleration 20 at 0.02 s
						// gives 0.4 at full stick.
						Vector3 moveInput = GameInput.GetAxisInput (CharacterState.player.gravityVector) * acceleration * Time.deltaTime * CharacterState.player.speedFactor;
						
						moveInput -= Vector3.Project (moveInput, CharacterState.player.gravityVector);
			
						if (moveInput.magnitude > 0.05f) {
								moveDir = moveInput - Vector3.Dot (moveInput, CharacterState.player.currentNormal) * CharacterState.player.currentNormal;
				
								CharacterState.player.RigidBody.velocity = moveDir;
			
								// Adding moveDir scaled by its own magnitude makes the gain grow
								// with input strength before the airMoveSpeed cap.
								currentVelocity += moveDir * moveInput.magnitude;
				
								if (currentVelocity.magnitude > airMoveSpeed) {
										currentVelocity.Normalize ();
										currentVelocity *= airMoveSpeed;
								}
						} else {
								CharacterState.player.RigidBody.velocity = Vector3.zero;
					
								Vector3.OrthoNormalize (ref moveDir, ref CharacterState.player.currentNormal);
			
								// Drag opposes the stored velocity; if this frame's drag exceeds
								// it, the velocity stops at zero instead of reversing, and a zero
								// velocity stays zero.
								Vector3 drag = -currentVelocity;
								drag.Normalize ();
								drag = drag * this.drag * Time.deltaTime * CharacterState.player.speedFactor;
						
								if (drag.magnitude > currentVelocity.magnitude) {
										currentVelocity = Vector3.zero;
								} else {
										currentVelocity += drag;
								}
						}
						
						// Elapsed time is clamped to fallduration and normalized: 0.5 s of a 1 s
						// fall gives 0.5, which then goes through fallCurve before scaling by
						// fallSpeedMagnitude.
						float fallNormzalized = Mathf.Min (currentTimeInOperation, fallduration) / fallduration;					
			
						fallNormzalized = fallCurve.Evaluate (fallNormzalized);
			
						float fallSpeed = fallCurve.Evaluate (fallNormzalized) * fallSpeedMagnitude;					
			
						// Final velocity replaces any set above: stored horizontal speed plus a
						// fall along the player's negative up axis.
						CharacterState.player.RigidBody.velocity = currentVelocity - CharacterState.player.transform.up * fallSpeed * CharacterState.player.speedFactor;					
			
				}
		}
		
		public override void GroundCollision (Collision collision)
		{
				foreach (ContactPoint contact in collision.contacts) {		
						if (CheckGround ()) {
								Vector3 normal = GetGroundNormal (contact.point, transform.position + transform.up / 2);
						
								upDir = CharacterState.player.gravityVector;
								CharacterState.player.currentNormal = normal;
						
								Vector3 v = Vector3.Project (collision.relativeVelocity, CharacterState.player.gravityVector);
								CharacterState.player.SetWalk ();									
						}
				}
		}
		
		public override void GroundCollisionStay (Collision collision)
		{
				foreach (ContactPoint contact in collision.contacts) {		
						if (CheckGround()) {
								Vector3 normal = GetGroundNormal (contact.point, transform.position + transform.up / 2);
								
								upDir = CharacterState.player.gravityVector;
								CharacterState.player.currentNormal = normal;
								
								// Impact speed along gravity picks the outcome: above
								// fallRecoverySpeedLimit the player recovers with a camera shake,
								// otherwise walks on.
								if (Vector3.Project (collision.relativeVelocity, CharacterState.player.gravityVector).magnitude > fallRecoverySpeedLimit)
								{
										CharacterState.player.SetFallRecovery ();
										Level_Controller.ShakeCam (0.15f, transform.position);
								}
								else
										CharacterState.player.SetWalk ();
						}
				}
		}
		
		public override void UpdateAnimation ()
		{
				if (activeState) {
						// Speed and crossfade are set only when the fall clip is not already
						// playing; crossfade time shrinks as the speed factor grows.
						if (!CharacterState.player.model.GetComponent<Animation> ().IsPlaying (animations [0].name)) {
								
								animationsSpeeds [0] = animationLoops * animations [0].length / fallduration * animationLoops;	
								CharacterState.player.model_animation [animations [0].name].speed = animationsSpeeds [0] * CharacterState.player.speedFactor;
								CharacterState.player.model.GetComponent<Animation> ().CrossFade (animations [0].name, crossFadeSpeed * (1 / CharacterState.player.speedFactor));					
						}
				}
		}

		public override void EnemyCollision (Collision collision)
		{			
				GetComponent<ItalianBoots_Controller>().DoDamage();
				CharacterState.player.SetJump ();	
				// Damage is re-armed after the bounce so the next hit uses current upgrade values.
				GetComponent<ItalianBoots_Controller>().SetDamage ();
				
		}
}
