/*
 * Resolves what the chainsaw touches, and only while SawActive is set. Cases are checked in order.
 * First, an active blocker that accepts the block knocks the saw's owner down. Otherwise a player
 * takes damage. Otherwise any enemy other than the owner takes damage without a pause, and a
 * friendly kill is counted if that hit kills it.
 */
using UnityEngine;

public class BigGrunt_ChainSaw_Collider : FlyBoy_SawCollider {



	protected override void EvaluateImpact(Collider coll){
		if(SawActive){
			Player_CharacterController player = coll.gameObject.GetComponent<Player_CharacterController>();
			HitBlocker block = coll.gameObject.GetComponent<HitBlocker>();
			Enemy_CharacterController hitEnemy = CombatSystem.GetEnemyController (coll);
			if(block && block.blockerActive && block.DoBlock(part.enemy, hitStrength)){
				part.enemy.SetKnockDown ();
			} else if (player) {
				CombatSystem.DoPlayerDamage(player, damage+part.enemy.damageBoost, hitStrength, damageType, transform.position + (GetComponent<Collider>().transform.position-transform.position)/2, true);
			} else if (hitEnemy && hitEnemy != part.enemy) {
				// Alive is read before the damage, so only the blow that actually kills increments
				// the unlock, not later hits on a corpse.
				bool lastAttackResult = hitEnemy.IsAlive;
				CombatSystem.DoEnemyDamageWithoutPause (hitEnemy, (damage+part.enemy.damageBoost), hitStrength, damageType, transform.position + (GetComponent<Collider>().transform.position-transform.position)/2, transform.position);
				if (lastAttackResult && !hitEnemy.IsAlive) {
					GameFlow.Unlocks.Unlock_System.IncrementUnlock ("ENEMIES_FRIENDLY_KILLED", true);
				}
			}
		}
	}

}
