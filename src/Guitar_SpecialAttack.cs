/*
 * Guitar special attack: while the attack runs, lights pulse along a curve and the guitar swings
 * on a rotation curve; once normalized time passes lightingTime, every enemy within rockRadious of
 * a point one unit up is struck once by an unblockable electric explosion with particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class Guitar_SpecialAttack : Katana_StandardAttack_State
{
		CombatSystem.Hit_Strength strength;
		public AnimationCurve lightIntensityCurve;
		public Light[] lights;
		bool hasAttacked;
		public float intensityMax = 10;
		public float lightingTime = .8f;
		
		public ParticleSystem explosionParticles;
		public LayerMask explosionLayers;
		public float explosionSize = 2.5f;
		public int damage = 1;

		public AudioClip specialSound;

		public float rockRadious;
		public LayerMask rockLayers;

		public AnimationCurve rotationCurve;

		public Transform guitar;

		/// <summary>
		/// Available only while the controller's canDoSpecialAttack upgrade is set.
		/// </summary>
		public override bool CheckSet ()
		{
				if ((bool)((UpgradeBool)GetComponent<Katana_Controller> ().canDoSpecialAttack))					
						return true;
				
				return false;
		}

		public override void SetAttack ()
		{
				base.SetAttack ();	
				foreach (Light l in lights) {
						l.enabled = true;
						l.intensity = 0;
				}
				// Re-arms the one-time strike for this attack.
				hasAttacked = false;
		}

		public override void EndAttack ()
		{
				base.EndAttack ();
				foreach (Light l in lights) {
						l.enabled = false;
						l.intensity = 0;
				}

				// Puts the guitar back at its rest rotation after the swing.
				guitar.localEulerAngles = new Vector3 (0, 270, 90);
		}

		public override void UpdateBehaviour ()
		{
				base.UpdateBehaviour ();
				if (activeState) {
			
						foreach (Light l in lights) {
								// Intensity follows the curve over normalized time: duration 2 at
								// time 1 reads the curve at 0.5, times intensityMax.
								l.intensity = lightIntensityCurve.Evaluate (currentTimeInOperation / (float)(UpgradeFloat)duration
										) * intensityMax;
						}
			
						if (!hasAttacked && (currentTimeInOperation / (float)(UpgradeFloat)duration > lightingTime)) {
								Collider[] cs = Physics.OverlapSphere (transform.position + Vector3.up, rockRadious, rockLayers);
				
								// Collected in a list so an enemy with several colliders in range
								// is struck once.
								List<Enemy_CharacterController> hits = new List<Enemy_CharacterController> ();
								hasAttacked = true;
				
								foreach (Collider h in cs) {
										Enemy_CharacterController c = CombatSystem.GetEnemyController (h);									
										if (c != null)
												if (!hits.Contains (c))
														hits.Add (c);												
								}
				
								foreach (Enemy_CharacterController h in hits) {
										DoThunder (h.transform.position + Vector3.up);
				
										GameObject hitFX = Instantiate (explosionParticles.gameObject) as GameObject;
										hitFX.transform.parent = null;
										hitFX.transform.position = h.transform.position + Vector3.up;
										hitFX.GetComponent<ParticleSystem> ().Simulate (.005f);
										hitFX.GetComponent<ParticleSystem> ().Play ();
								}				
						}
				}
		}

		public override void UpdateAnimation ()
		{
				float normalizedTime = currentTimeInOperation / (float)(UpgradeFloat)duration;

				// Only the x angle swings, reaching 180 degrees when the curve reaches 1.
				guitar.localEulerAngles = new Vector3 (rotationCurve.Evaluate (normalizedTime) * 180, 270, 90);
		}

		void DoThunder (Vector3 pos)
		{
				// Strikes with this state's explosion radius and layers.
				CombatSystem.DoExplosion (pos, explosionSize, dm, CombatSystem.Hit_Strength.UNBLOCKABLE, CombatSystem.Damage_Type.ELECTRICITY,		
						explosionLayers, 0.5f);
		}		
}
