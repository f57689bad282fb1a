/*
 * A larger, slower variant at 1.2 scale and speedFactor 0.75, tougher against physical and
 * electrical hits but weaker to plasma.
 */
using UnityEngine;

public class SmallBot_Rubber_Modifier : Enemy_Modifier {
	public override void DoInit(Enemy_CharacterController enemy) {
		enemy.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
		enemy.speedFactor = .75f;
		enemy.damageBoost = 1;
		enemy.currentHealth = enemy.maxHealth;
		// Resistances are shifted from their current values.
		enemy.physicalHitResistance += 2;
		enemy.plasmaHitResistance -= 3;
		enemy.electricalHitResistance += 2;
		
	}
	
	public override void DoUpdate(Enemy_CharacterController enemy) {
		
	}
	
	public override void DoEnd(Enemy_CharacterController enemy) {
		
	}
}
