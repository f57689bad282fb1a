/*
 * Applies the katana controller's damage boost and speed factor when an attack starts, and removes
 * the same stored amounts when it ends.
 */
using UnityEngine;

public class Katana_StandardAttack_State : CharacterAttackState {
	protected float sp;
	protected int dm;

	public override void SetAttack() {
		dm = GetComponent<Katana_Controller>().GetDamageBoost();
		player.damageBoost += dm;

		sp = GetComponent<Katana_Controller>().GetSpeedFactor();
		player.speedFactor *= sp;
	}

	public override void EndAttack() {
		player.damageBoost -= dm;
		player.speedFactor /= sp;
	}
	
	public override void SetEndState() {
		if(!goesIntoFall) {
			player.SetFall();
		} else {
			player.SetWalk();
		}
	}
}
