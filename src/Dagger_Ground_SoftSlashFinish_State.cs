/*
 * Finishing soft slash of the katana chain; a hit from behind adds the dagger backstab boost.
 */
using UnityEngine;

public class Dagger_Ground_SoftSlashFinish_State : Katana_Ground_SoftSlashFinish_State 
{	
	public ParticleSystem backstabParticles;
	
	public override int AttackHit(Enemy_CharacterController enemy)
    {
        // On any backstab the particles and the flag fire, even when the boost is zero.
        if (Vector3.Angle(CharacterState.player.transform.forward, enemy.transform.forward) < 45)
        {
            backstabParticles.Simulate(0.0005F, true);
            backstabParticles.Play();
            Player_Attack.isBackstabHit = true;
            return statePart.AttackHit(enemy) + this.GetComponent<Dagger_Controller>().GetBackStabBoost();
        }

        return statePart.AttackHit(enemy);
    }
}
