/*
 * First dagger soft slash: katana soft slash behaviour with backstab damage added to statePart's
 * result.
 */
using UnityEngine;

public class Dagger_Ground_SoftSlash_State : Katana_Ground_SoftSlash_State 
{
    public ParticleSystem backstabParticles;

    public override int AttackHit(Enemy_CharacterController enemy)
    {
        // For example, if statePart deals 10 and the boost is 5, a backstab returns 15 and any
        // other hit returns 10.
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
