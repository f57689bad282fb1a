/*
 * Katana soft slash continuation whose hits add the Dagger_Controller backstab boost to
 * statePart's damage from behind.
 */
using UnityEngine;


public class Dagger_Ground_SoftSlashContinuation_State : Katana_Ground_SoftSlashContinuation_State 
{
    public ParticleSystem backstabParticles;

    public override int AttackHit(Enemy_CharacterController enemy)
    {
        // It is a backstab when the player and enemy facings differ by under 45 degrees; exactly
        // 45 fails.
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
