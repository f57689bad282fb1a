/*
 * Ends the freeze gun's mid-air shot: with no ammo the player falls, otherwise pellets burst
 * around a target or a point opposite the gravity vector, damaging and slowing enemies before the
 * player recoils.
 */
using UnityEngine;

public class FreezeGun_AirShot : OldShooter_AirShoot_State
{
		public GameObject enemyMod;

		public override void SetEndState ()
		{
				if (!GetComponent<OldShooter_Controller> ().CheckBullets ()) {
						upDir = CharacterState.player.gravityVector;
						moveDir = Vector3.Cross (base.transform.right, upDir);
						CharacterState.player.SetFall ();

						noAmmoParticles.Simulate (.0005f, true);
						noAmmoParticles.Play ();
				} else {

						if (targets && target) {
								targetPos = target.transform.position;
						} else {
								// With no locked target, aim shotDistance away along the opposite
								// of gravityVector.
								targetPos = transform.position - CharacterState.player.gravityVector * shotDistance;
						}

			
						shootParticles.Simulate (0.0005f, true);
						shootParticles.Play ();
			
						for (int i = 0; i<numberShots; i++) {
								RaycastHit information;
								// Each pellet lands at a random point within spread of the aim
								// point, pulled back to the first surface on the line from the
								// right hand.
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

								if (damage > 0)
										CombatSystem.DoExplosion (pos, explosionSize, damage, attack_Strength, attack_Type, shotLayers, 0.25f);

								Collider[] hits = Physics.OverlapSphere (pos, explosionSize, shotLayers);
				
								foreach (Collider hit in hits) {
										Enemy_CharacterController c = CombatSystem.GetEnemyController (hit);

										if (c && enemyMod) {				
												GameObject mod = (GameObject)Instantiate (enemyMod, c.transform.position, Quaternion.identity);

												// The slow lasts the controller's upgraded
												// slowdownDuration; parenting to the enemy makes the
												// modifier move with it.
												mod.GetComponent<Enemy_Modifier> ().modifierLength = GetComponent<FreezeGun_Controller> ().slowdownDuration;
												mod.transform.parent = c.transform;
												c.AddModifier (mod.GetComponent<Enemy_Modifier> ());
										}					
								}
						}	
			
						GetComponent<OldShooter_Controller> ().UseBullet ();
						CharacterState.player.SetState (recoilState);
				}
				// Cleared on both branches so the next air shot starts without a lock.
				target = null;
		}
}
