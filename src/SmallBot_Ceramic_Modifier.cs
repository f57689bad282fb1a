/*
 * An enemy variant that runs faster, resists plasma and electrical hits more and physical hits
 * less, and resets its health to full on init.
 */
using UnityEngine;

public class SmallBot_Ceramic_Modifier : Enemy_Modifier {
	public override void DoInit(Enemy_CharacterController enemy) {
		enemy.transform.localScale = new Vector3(1,1,1);
		enemy.speedFactor = 1.25f;
		enemy.damageBoost = 1;
		enemy.currentHealth = enemy.maxHealth;
		// Resistances are adjusted relative to their current values; the other stats are
		// overwritten.
		enemy.physicalHitResistance -= 2;
		enemy.plasmaHitResistance += 2;
		enemy.electricalHitResistance += 2;
		enemy.hitStunResistance = CombatSystem.Hit_Strength.SCRATCH;
		enemy.knockedDownResistance = CombatSystem.Hit_Strength.MEDIUM;
		
	}
	
	public override void DoUpdate(Enemy_CharacterController enemy) {
		
	}
	
	public override void DoEnd(Enemy_CharacterController enemy) {
		
	}
}
