/*
 * Turns the air soft slash into a backstab when the player and the enemy face within 45 degrees of
 * the same way: it restarts the particles, sets Player_Attack.isBackstabHit and adds the dagger's
 * boost to the damage.
 */
using UnityEngine;

public class Dagger_Air_SoftSlash_State : Katana_Air_SoftSlash_State {

	public ParticleSystem backstabParticles;

	public override int AttackHit (Enemy_CharacterController enemy)
	{
		if(Vector3.Angle(player.transform.forward, enemy.transform.forward) < 45){
			backstabParticles.Simulate(0.0005f, true);
			backstabParticles.Play();
			Player_Attack.isBackstabHit = true;
			return statePart.AttackHit(enemy) + GetComponent<Dagger_Controller>().GetBackStabBoost();
		}
		else{
			return statePart.AttackHit(enemy);
		}
	}
}
