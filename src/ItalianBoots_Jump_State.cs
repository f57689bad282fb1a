/*
 * Boots jump state: upward speed follows an inverted curve scaled by the boots' upgraded jump
 * length, releasing jump early cuts the rise short, and stick input sets horizontal speed
 * directly; contacts end the jump in walk, fall recovery or fall.
 */
using UnityEngine;

public class ItalianBoots_Jump_State : CharacterState
{
		public AnimationCurve jumpCurve;
		public float airMoveSpeed = 10;
		public float jumpSpeedMagnitude = 15;
		public float jumpCutNormalized = 0.8f;
		
		public override void SetBehaviour ()
		{
				upDir = CharacterState.player.gravityVector;
				CharacterState.player.currentNormal = CharacterState.player.gravityVector;
				// Overrides the inspector value with the upgraded jump length each time the jump
				// starts.
				jumpSpeedMagnitude = GetComponent<ItalianBoots_Controller>().GetJumpLengths();
		}
		
		public override void UpdateBehaviour ()
		{
				if (activeState) {
						Vector3 moveInput = GameInput.GetAxisInput (CharacterState.player.gravityVector) * airMoveSpeed * CharacterState.player.speedFactor;
						
						if (moveInput.magnitude > 0.05f) {
								moveDir = moveInput;
								CharacterState.player.RigidBody.velocity = moveDir;
						} else {
								CharacterState.player.RigidBody.velocity = Vector3.zero;
								Vector3.OrthoNormalize (ref upDir, ref moveDir);
						}
			
						CharacterState.player.gravityVector.Normalize ();
			
						// Releasing jump before the cut point skips ahead to it: duration 1, cut
						// 0.8, release at 0.3 moves time to 0.8.
						if (!GameInput.IsPressed (InputButton.Jump) && currentTimeInOperation / (float)(UpgradeFloat)duration < jumpCutNormalized)
						{
								currentTimeInOperation = (float)(UpgradeFloat)duration * jumpCutNormalized;
						}
			
						float normalizedTime = currentTimeInOperation / (float)(UpgradeFloat)duration;
			
						// Rise speed is one minus the curve, so it fades to zero as the curve
						// reaches 1.
						float jumpSpeed = 1 - jumpCurve.Evaluate (normalizedTime);
			
						jumpSpeed *= jumpSpeedMagnitude;
			
						CharacterState.player.RigidBody.velocity += CharacterState.player.gravityVector * jumpSpeed * CharacterState.player.speedFactor;
				}
		}
		
		public override void GroundCollision (Collision collision)
		{
				foreach (ContactPoint contact in collision.contacts) {
						Vector3 normal = GetGroundNormal (contact.point, transform.position + transform.up / 2);
			
						if (CheckGround ()) {
				
								upDir = CharacterState.player.gravityVector;
								CharacterState.player.currentNormal = CharacterState.player.gravityVector;
				
								if (Vector3.Project (collision.relativeVelocity, CharacterState.player.gravityVector).magnitude > fallRecoverySpeedLimit) {
										CharacterState.player.SetFallRecovery ();
								} else {
										CharacterState.player.SetWalk ();									
								}
						} else if (Vector3.Angle (normal, CharacterState.player.gravityVector) > 100) {
								upDir = CharacterState.player.gravityVector;
								CharacterState.player.currentNormal = CharacterState.player.gravityVector;
				
								CharacterState.player.SetFall ();
						}
				}
		}
		
		/// <summary>
		/// Persisting contacts do nothing, so only the first touch can end the jump.
		/// </summary>
		public override void GroundCollisionStay (Collision collision)
		{

		}

}
