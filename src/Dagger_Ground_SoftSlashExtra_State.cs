/*
 * Extra soft slash step of the katana chain, with a dagger backstab bonus added to statePart's
 * damage.
 */
using UnityEngine;

public class Dagger_Ground_SoftSlashExtra_State : Katana_Ground_SoftSlashExtra_State 
{
    public ParticleSystem backstabParticles;

    public override int AttackHit(Enemy_CharacterController enemy)
    {
        // Same facing test as the other dagger slashes: less than 45 degrees apart means a
        // backstab.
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
