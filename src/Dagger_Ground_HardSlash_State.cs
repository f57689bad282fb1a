/*
 * Katana hard slash whose hits add the Dagger_Controller backstab boost to statePart's damage when
 * struck from behind.
 */
using UnityEngine;

public class Dagger_Ground_HardSlash_State : Katana_Ground_HardSlash_State 
{
    public ParticleSystem backstabParticles;
    public override int AttackHit(Enemy_CharacterController enemy)
    {


        // Counts as a backstab when both facings are within 45 degrees: 30 degrees apart passes,
        // 90 fails.
        if (Vector3.Angle(CharacterState.player.transform.forward, enemy.transform.forward) < 45)
        {
            backstabParticles.Simulate(0.0005F, true);
            backstabParticles.Play();
            Player_Attack.isBackstabHit = true;
            return statePart.AttackHit(enemy)  +  this.GetComponent<Dagger_Controller>().GetBackStabBoost();
        }
        
        return statePart.AttackHit(enemy);
    }
}
