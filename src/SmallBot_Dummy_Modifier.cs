/*
 * A training-dummy variant that deals no damage through damageBoost 0 and runs at normal speed. It
 * is tougher against physical and plasma hits and weaker against electrical hits.
 */
using UnityEngine;

public class SmallBot_Dummy_Modifier : Enemy_Modifier {
	public override void DoInit(Enemy_CharacterController enemy) {
		enemy.transform.localScale = new Vector3(1,1,1);
		enemy.speedFactor = 1f;
		enemy.damageBoost = 0;
		enemy.currentHealth = enemy.maxHealth;
		// These are relative changes, so applying the modifier twice adds them again.
		enemy.physicalHitResistance += 3;
		enemy.plasmaHitResistance += 2;
		enemy.electricalHitResistance -= 3;
		enemy.hitStunResistance = CombatSystem.Hit_Strength.SCRATCH;
		enemy.knockedDownResistance = CombatSystem.Hit_Strength.SOFT;
		
	}
	
	public override void DoUpdate(Enemy_CharacterController enemy) {
		
	}
	
	public override void DoEnd(Enemy_CharacterController enemy) {
		
	}
}
