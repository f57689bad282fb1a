/*
 * A shooting attack that deals no direct damage and applies modifiers instead: a player modifier
 * on the player, or a spawned modifier object on an enemy. It plays the shoot particles only
 * within a fraction-of-duration window.
 */
using UnityEngine;

public class SmallBot_Shooter_AdvancedAttack : Enemy_AdvancedAttack {
	public ParticleSystem shootParticles;
	public Vector2 particleThreshold;

	public Player_Modifier modifierOnHit;

	public GameObject enemyMod;

	public override int AttackHit (Player_CharacterController player) {
		if(modifierOnHit != null) {
			// If the player already has this modifier, it is reinitialized rather than added a
			// second time.
			if(!player.modifiers.Contains(modifierOnHit))
				player.AddModifier(modifierOnHit);
			else modifierOnHit.InitializeModifier(player);
		}
		return 0;
	}

	public override int AttackHit (Enemy_CharacterController en) {
		if(enemyMod != null) {
			// Spawns the modifier prefab at the hit enemy and parents it there, so it follows the
			// enemy.
			GameObject g = (GameObject)Object.Instantiate(enemyMod,en.transform.position,Quaternion.identity);
			g.transform.parent = en.transform;
			en.AddModifier(g.GetComponent<Enemy_Modifier>());
		}
		return 0;
	}

	public override void UpdateMovement() {
		base.UpdateMovement();
		// With particleThreshold (0.3, 0.6) and duration 2, particles play from 0.6 s to 1.2 s.
		if(currentTimeInOperation/duration > particleThreshold.x && currentTimeInOperation/duration < particleThreshold.y) {
			if(!shootParticles.isPlaying)
				shootParticles.Play();
		}
		else if(shootParticles.isPlaying) {
			shootParticles.Stop();
		}
	}

	public override void EndAdvanceState() {
		// Stops any particles still playing when the attack ends early.
		if(shootParticles.isPlaying)
			shootParticles.Stop();
	}
}
