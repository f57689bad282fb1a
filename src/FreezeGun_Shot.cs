/*
 * Runs the freeze gun's grounded shot: each frame it holds the player still, steers aim either by
 * locking onto targets or by turning with stick input, and on a soft attack press past shotTime
 * fires a pellet burst that slows and damages enemies. The state then ends through SetEndState,
 * and the player falls if ground is lost.
 */
using System.Collections.Generic;
using UnityEngine;

public class FreezeGun_Shot  : OldShooter_Shoot_State
{
		public GameObject enemyMod;

		public override void UpdateBehaviour ()
		{
				if (activeState) {
						CharacterState.player.RigidBody.velocity = Vector3.zero;
			
						if (doTarget) {
								if (checkTarget) {
										// Retarget when no target exists or the camera or move
										// stick is pushed sideways; checkTarget then stays false
										// until both return to zero, so one push switches target
										// once.
										if (target == null || (GameInput.GetCameraInput ().x < 0 
												|| GameInput.GetCameraInput ().x > 0
												|| GameInput.GetAxisInput (CharacterState.player.gravityVector).x < 0 
												|| GameInput.GetAxisInput (CharacterState.player.gravityVector).x > 0)) {
												SetTarget ();
												checkTarget = false;
										}
								}
				
								if (GameInput.GetCameraInput ().x == 0 && GameInput.GetAxisInput (CharacterState.player.gravityVector).x == 0)
										checkTarget = true;					
				
								if (target) {
										Enemy_CharacterController enemy = target.GetComponent<Enemy_CharacterController> ();
										Vector3 enemyPos;
										if (enemy.position_head != null)
												enemyPos = enemy.position_head.position;
										else
												enemyPos = enemy.position_upperBody.position;
					
					
										// Aim eases toward the head, or the upper body when there
										// is no head, at a rate scaled by speed factor and
										// targetIntStrength.
										targetPos = Vector3.Lerp (targetPos, enemyPos, Time.deltaTime * CharacterState.player.speedFactor * targetIntStrength);
					
										moveDir = targetPos - transform.position;								
								} else {
										targetPos = Vector3.Lerp (targetPos, 
												(transform.position) +	moveDir * shotDistance, 
												Time.deltaTime * CharacterState.player.speedFactor * targetIntStrength);
										moveDir = targetPos - transform.position;							
					
										// Sideways stick input overrides the eased direction
										// outright.
										if (GameInput.GetAxisInput (CharacterState.player.currentNormal).x != 0)
												moveDir = GameInput.GetAxisInput (CharacterState.player.currentNormal);
								}

								// Removing the part along the surface normal keeps the aim flat on
								// the current surface before normalizing.
								moveDir -= Vector3.Project (moveDir, CharacterState.player.currentNormal);

								moveDir.Normalize ();
						} else {
								Vector3 inputDir = GameInput.GetAxisInput (CharacterState.player.gravityVector);
				
								if (inputDir.magnitude > 0) {
										inputDir.Normalize ();
					
										// Without targeting, the aim turns gradually toward the
										// stick direction instead of snapping.
										inputDir = Vector3.Slerp (moveDir, inputDir, Time.deltaTime * CharacterState.player.speedFactor 
												* noTargetRotationSpeed);				

										moveDir = inputDir;					
								}
				
								targetPos = (transform.position) +	moveDir * shotDistance;
				
						}			
			
			
						if (GameInput.IsPressed (InputButton.AttackSoft) && currentTimeInOperation >	shotTime) {
								if (!GetComponent<OldShooter_Controller> ().CheckBullets ()) {
										noAmmoParticles.Simulate (.0005f, true);
										noAmmoParticles.Play ();
										hasTriedToShoot = true;
								} else {

										if (!doTarget)
												FindTarget ();
					
										hasShot = true;
										shootParticles.Simulate (0.0005f, true);
										shootParticles.Play ();
				
										for (int i = 0; i<numberShots; i++) {
												RaycastHit information;
												Vector3 pos = targetPos + Random.insideUnitSphere * spread;
												if (Physics.Linecast (CharacterState.player.position_rightHand.position, pos, out information, shotLayers))
														pos = information.point;
												
												Vector3 dir = pos - CharacterState.player.position_rightHand.position;
												dir.Normalize ();
						
												GameObject hitFX = Instantiate (explosionParticles.gameObject) as GameObject;
												hitFX.transform.parent = null;
												hitFX.transform.position = pos;
												hitFX.GetComponent<ParticleSystem> ().Simulate (.0005f, true);
												hitFX.GetComponent<ParticleSystem> ().Play ();
						
												Collider[] hits = Physics.OverlapSphere (pos, explosionSize, shotLayers);									
												// A fresh set per pellet: an enemy with several
												// colliders in the blast gets one slow modifier and
												// one hit from that pellet, but can still be hit by
												// other pellets.
												HashSet<Enemy_CharacterController> enemiesHit = new HashSet<Enemy_CharacterController> ();
						
												foreach (Collider hit in hits) {
														Enemy_CharacterController c = CombatSystem.GetEnemyController (hit);
														if (c && enemiesHit.Add (c)) {
																if (enemyMod) {				
																		GameObject mod = (GameObject)Instantiate (enemyMod, c.transform.position, Quaternion.identity);
																		mod.transform.parent = c.transform;
																		mod.GetComponent<Enemy_Modifier> ().modifierLength = GetComponent<FreezeGun_Controller> ().slowdownDuration;
						
																		c.AddModifier (mod.GetComponent<Enemy_Modifier> ());
				
																}
																if (damage > 0) {					
																		// The hit point is pushed back along the shot
																		// direction by the blast size and offset by upDir.
																		CombatSystem.DoEnemyDamageWithPause (c, damage, attack_Strength, attack_Type, moveDir, pos - dir * explosionSize - upDir);
																}
						
														}
												}
										}
										Level_Controller.ShakeCam (0.15f, transform.position);	
										GetComponent<OldShooter_Controller> ().UseBullet ();
								}
								// Reached on both empty and successful presses, so any shot
								// attempt ends the state.
								SetEndState ();
						}
				
						if (!CheckGround ())
								CharacterState.player.SetFall ();
				}
		}	
}
