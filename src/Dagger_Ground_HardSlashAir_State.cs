/*
 * Adds the same backstab check to the katana ground-to-air hard slash, and ends the state by
 * switching the player to walking.
 */
using UnityEngine;

public class Dagger_Ground_HardSlashAir_State : Katana_Ground_HardSlashAir_State {

	public ParticleSystem backstabParticles;
	
	public override int AttackHit (Enemy_CharacterController enemy)
	{
		// A facing within 45 degrees of the same way counts as a backstab: the particles restart,
		// the static flag is raised and the boost is added.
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

	public override void SetEndState ()
	{
		player.SetWalk();
	}
}
