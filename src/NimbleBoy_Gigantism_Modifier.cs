/*
 * On init, grows the enemy by 1.35 on each axis, cuts its speed by 5%, sets damageBoost to 1,
 * doubles and refills its health, and doubles its projector size.
 */
using UnityEngine;

public class NimbleBoy_Gigantism_Modifier : Enemy_Modifier {

	public override void DoInit (Enemy_CharacterController enemy)
	{
		enemy.transform.localScale = new Vector3(enemy.transform.localScale.x*1.35f,enemy.transform.localScale.y*1.35f,enemy.transform.localScale.z*1.35f);
		enemy.speedFactor*=0.95f;
		enemy.damageBoost = 1;
		enemy.maxHealth *= 2;
        enemy.currentHealth = enemy.maxHealth;
		enemy.ProjectorSize *= 2;
	}
	
	public override void DoUpdate (Enemy_CharacterController enemy)
	{
	
	}
	
	public override void DoEnd (Enemy_CharacterController enemy)
	{
		
	}
	
}
