/*
 * Turns the air continuing soft slash into a backstab when the player and the enemy face within 45
 * degrees of the same way: it restarts the particles, sets the static flag and adds the dagger's
 * boost.
 */
using UnityEngine;

public class Dagger_Air_SoftSlashContinue_State : Katana_Air_SoftSlashContinue_State {

	public ParticleSystem backstabParticles;

	public override int AttackHit (Enemy_CharacterController enemy)
	{
		if(Vector3.Angle(player.transform.forward, enemy.transform.forward) < 45){
			// Simulate with restart set resets the system before Play, so each backstab starts the
			// effect over.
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
