/*
 * Downward dive for the boots: on ground contact it deals fall attack damage, shakes the camera
 * and enters fall recovery; hitting an enemy damages it and bounces the player into a jump.
 */
using UnityEngine;

public class ItalianBoots_Dive_State : CharacterAttackState
{	

		public override void SetAttack ()
		{
				GetComponent<ItalianBoots_Controller> ().SetDamage ();

				CharacterState.player.currentNormal = CharacterState.player.gravityVector;
				upDir = CharacterState.player.gravityVector;
		}

		public override void GroundCollision (Collision collision)
		{
				// Damage and recovery run once, on the first contact point that counts as
				// ground.
				foreach (ContactPoint contact in collision.contacts) {		
						if (CheckGround ()) {
								// The normal is taken between the contact point and a point half
								// the up vector above the player.
								Vector3 normal = GetGroundNormal (contact.point, transform.position + transform.up / 2);
						
								upDir = CharacterState.player.gravityVector;
								CharacterState.player.currentNormal = normal;
								GetComponent<ItalianBoots_Controller>().DoDamage();
								CharacterState.player.SetFallRecovery ();		
								Level_Controller.ShakeCam (0.15f, transform.position);
								break;
						}
				}
		}

		/// <summary>
		/// Repeats the landing logic for contacts that persist, so a dive that starts while already
		/// touching ground still resolves.
		/// </summary>
		public override void GroundCollisionStay (Collision collision)
		{
				foreach (ContactPoint contact in collision.contacts) {		
						if (CheckGround ()) {
								Vector3 normal = GetGroundNormal (contact.point, transform.position + transform.up / 2);
						
								upDir = CharacterState.player.gravityVector;
								CharacterState.player.currentNormal = normal;
								GetComponent<ItalianBoots_Controller>().DoDamage();
								CharacterState.player.SetFallRecovery ();		
								Level_Controller.ShakeCam (0.15f, transform.position);
								break;
						}
				}
		}

		/// <summary>
		/// No ground check here: any enemy contact damages and bounces.
		/// </summary>
		public override void EnemyCollision (Collision collision)
		{			
				GetComponent<ItalianBoots_Controller>().DoDamage();
				CharacterState.player.SetJump ();
		}
}
