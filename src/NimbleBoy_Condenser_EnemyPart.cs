/*
 * Enemy part that, on its first update, spawns a copy of its trail and switches the owner's jump
 * attack to electricity damage. It then watches that jump state, and on the first frame the state
 * is no longer active it plays particles, shakes the camera and damages the player and every other
 * enemy inside a sphere around this part.
 */
using System.Collections.Generic;
using UnityEngine;

public class NimbleBoy_Condenser_EnemyPart : EnemyPart {

	public WeaponTrail trail;
	public CombatSystem.Hit_Strength attack_Strength;
	public CombatSystem.Damage_Type attack_Type;
	private WeaponTrail currentTrail;

	public ParticleSystem jumpParticles;

	public float explosionSize = 3.0f;
	public LayerMask explosionLayers = (1 << 0) | (1 << 1);
	public int damage = 1;

	NimbleBoy_Default_JumpAttack_EnemyState jump;
	bool jumpWasActive;
	
	// Update is called once per frame
	void Update () 
	{
	
		// currentTrail doubles as the one-time setup flag. The owner must have a
		// NimbleBoy_Default_JumpAttack_EnemyState child, because jump.attacks is used right away.
		if(!currentTrail)
		{
			currentTrail=(WeaponTrail) Instantiate( trail);
			currentTrail.transform.parent = trail.transform.parent;
			currentTrail.transform.position = trail.transform.position;
			currentTrail.transform.rotation = trail.transform.rotation;
			currentTrail.GetComponent<WeaponTrail>().StartTrail();
			jump = enemy.GetComponentInChildren<NimbleBoy_Default_JumpAttack_EnemyState>();
			jump.attacks[0].attack_Type = CombatSystem.Damage_Type.ELECTRICITY;
		}

		if(jump && jump.activeState)
		{
			jumpWasActive=true;
		}
		else
		{
			if(jumpWasActive)
			{
				jumpParticles.Play();
				Collider[] overlapedTargets = Physics.OverlapSphere(transform.position, explosionSize, explosionLayers);
				Level_Controller.ShakeCam(0.25f, transform.position);
				// An enemy with several colliders in the sphere is damaged once, because only its
				// first Add into the set returns true.
				HashSet<Enemy_CharacterController> enemiesHit = new HashSet<Enemy_CharacterController>();
				
		        foreach (var overlapedTarget in overlapedTargets)
		        {
		            if (overlapedTarget.gameObject.GetComponent<Player_CharacterController>())
		            {
		                CombatSystem.DoPlayerDamage(overlapedTarget.gameObject.GetComponent<Player_CharacterController>(), 
							damage, attack_Strength, attack_Type, (transform.position + overlapedTarget.gameObject.transform.position) / 2, true);
		            }
		            
					Enemy_CharacterController e = CombatSystem.GetEnemyController(overlapedTarget);

		            if (e != null && enemiesHit.Add(e))
		            {
		                if(e != enemy)
		                {
							// Reading IsAlive before the hit means the unlock counts only kills
							// made by this blast.
							bool alive = e.IsAlive;
		                    CombatSystem.DoEnemyDamageWithoutPause(e, jump.attacks[0].attack_Damage + enemy.damageBoost, attack_Strength, attack_Type,overlapedTarget.gameObject.transform.position - transform.position,transform.position + (overlapedTarget.gameObject.transform.position - transform.position)/2);
		                    
							if(alive && !e.IsAlive)
		                		GameFlow.Unlocks.Unlock_System.IncrementUnlock("ENEMIES_FRIENDLY_KILLED");
		                
						}
		            }
		        }
			
			}
			
			// Cleared on every inactive frame, so the blast fires once per jump.
			jumpWasActive = false;

		}

	}
}
