/*
 * Adds the dagger's backstab boost to this air slash's damage, and sets
 * Player_Attack.isBackstabHit, when the player and the enemy face within 45 degrees of the same
 * way.
 */
using UnityEngine;

public class Dagger_Air_HardSlashDown_State : Katana_Air_HardSlashDown_State {

	public override int AttackHit (Enemy_CharacterController enemy)
	{
		if(Vector3.Angle(player.transform.forward, enemy.transform.forward) < 45){
			Player_Attack.isBackstabHit = true;
			return statePart.AttackHit(enemy) + GetComponent<Dagger_Controller>().GetBackStabBoost();
		}
		else{
			return statePart.AttackHit(enemy);
		}
	}
}
