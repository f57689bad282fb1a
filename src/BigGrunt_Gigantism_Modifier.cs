/*
 * A one-time modifier applied at init: it scales the enemy up 1.5×, cuts speedFactor to 75%, adds
 * 2 damage, doubles and refills health, and doubles the projector size. DoUpdate and DoEnd do
 * nothing.
 */
using UnityEngine;

public class BigGrunt_Gigantism_Modifier : Enemy_Modifier {

	public override void DoInit(Enemy_CharacterController enemy){

		// All three axes use the x scale, so a scale of (1, 2, 1) becomes (1.5, 1.5, 1.5).
		enemy.transform.localScale = new Vector3(enemy.transform.localScale.x*1.5f, enemy.transform.localScale.x*1.5f, enemy.transform.localScale.x*1.5f);
		enemy.speedFactor *= 0.75f;
		enemy.damageBoost += 2;
		enemy.maxHealth *= 2;
		enemy.currentHealth = enemy.maxHealth;

		enemy.ProjectorSize *=2;

	}
	
	public override void DoUpdate(Enemy_CharacterController enemy){}

	public override void DoEnd(Enemy_CharacterController enemy){}

}
