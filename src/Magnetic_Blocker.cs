/*
 * Turns an enemy hit that lands on this blocker into a parry or a plain block. Both outcomes
 * stagger the enemy, and can also damage it, in the same way, then differ in their extras. A parry
 * plays parry particles and fits the enemy with a slow-down modifier whose settings are copied
 * from the inspector-assigned `modifier`. A plain block can stun the player when the hit is too
 * strong, and it plays block effects. The method replaces `Plank_Blocker.DoBlock` without calling
 * base, so the `lid.DoBlock` call that the base makes at its end does not happen here.
 */
using UnityEngine;

public class Magnetic_Blocker : Plank_Blocker
{
    public ParticleSystem blockParticles;
    public ParticleSystem parryParticles;
    /// <summary>
    /// Template only: a parry reads its `slowFactor`, `slowLength` and `modifier_Particle`, so it
    /// must be assigned before any parry lands.
    /// </summary>
    public Enemy_SlowDown_Modifier modifier;

    public override bool DoBlock
    (
      Enemy_CharacterController enemy,
      CombatSystem.Hit_Strength strength
    )
    {
        PlaybockSound();
        // Parry branch. The stagger logic matches the block branch below; only the effects and the
        // slow-down differ.
        if (lid.isParrying)
        {
            if (doDamage)
            {
                CombatSystem.Hit_Strength hitStunResistance = enemy.hitStunResistance;
                // Knockdown raises the hit strength passed to the damage call to UNBLOCKABLE.
                // Otherwise the enemy's own `hitStunResistance` is passed through.
                if (this.knockdown)
                {
                    hitStunResistance = CombatSystem.Hit_Strength.UNBLOCKABLE;
                    // The direction argument reduces to enemy position minus blocker position. The
                    // point argument is the midpoint between the enemy's position plus up and the
                    // blocker's position. Example: enemy at (0,0,0) with up (0,1,0) and blocker at
                    // (2,1,0) gives direction (-2,-1,0) and point (1,1,0).
                    CombatSystem.DoEnemyDamageWithPause(enemy, damageAmmount, hitStunResistance, damageType, enemy.transform.position + enemy.transform.up - (this.transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (this.transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                    enemy.SetKnockDown();
                }
                else
                {
                    // Without knockdown, hit stun is set before the damage call; with knockdown,
                    // the knockdown is set after it.
                    enemy.SetHitStun();
                    CombatSystem.DoEnemyDamageWithPause(enemy, damageAmmount, hitStunResistance, damageType, enemy.transform.position + enemy.transform.up - (this.transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (this.transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                }
            }
            else if (knockdown)
                enemy.SetKnockDown();
            else
                enemy.SetHitStun();
            MainAudioController.PlaySound(Audio.SoundType.Block, enemy.transform.position + enemy.transform.up + (this.transform.position - enemy.transform.position - enemy.transform.up) / 2f);
            if (this.parryParticles)
            {
                // `Simulate` with its default restart resets the system and its children to a tiny
                // elapsed time, so each parry replays the effect from the start.
                this.parryParticles.Simulate(0.0005f, true);
                this.parryParticles.Play();
            }
            // An existing modifier is reused rather than a second one added. Its fields are
            // overwritten and `timeEllapsed` is zeroed, which restarts the slow with fresh
            // settings.
            Enemy_SlowDown_Modifier slowDownModifier = enemy.gameObject.GetComponent<Enemy_SlowDown_Modifier>();
            if (slowDownModifier == null)
            {
                slowDownModifier = enemy.gameObject.AddComponent<Enemy_SlowDown_Modifier>();
            }
            slowDownModifier.slowFactor = this.modifier.slowFactor;
            slowDownModifier.slowLength = this.modifier.slowLength;
            slowDownModifier.modifier_Particle = this.modifier.modifier_Particle;
            slowDownModifier.timeEllapsed = 0.0f;
            enemy.AddModifier(slowDownModifier);
        }
        else
        {
            if (doDamage)
            {
                CombatSystem.Hit_Strength hitStunResistance = enemy.hitStunResistance;
                if (this.knockdown)
                {
                    hitStunResistance = CombatSystem.Hit_Strength.UNBLOCKABLE;
                    CombatSystem.DoEnemyDamageWithPause(enemy, damageAmmount, hitStunResistance, damageType, enemy.transform.position + enemy.transform.up - (this.transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (this.transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                    enemy.SetKnockDown();
                }
                else
                {
                    enemy.SetHitStun();
                    CombatSystem.DoEnemyDamageWithPause(enemy, damageAmmount, hitStunResistance, damageType, enemy.transform.position + enemy.transform.up - (this.transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (this.transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                }
            }
            else if (knockdown)
                enemy.SetKnockDown();
            else
                enemy.SetHitStun();
            // Compared as integers, the player is stunned only when the hit is strictly stronger
            // than the lid's upgraded `strengthToBlock`. If that casts to 2, strength 2 is
            // absorbed and strength 3 stuns.
            if ((int)strength > (int)(CombatSystem.Hit_Strength)(UpgradeValue<CombatSystem.Hit_Strength>)lid.strengthToBlock)
                Level_Controller.player.SetHitStun();
            MainAudioController.PlaySound(Audio.SoundType.Block, enemy.transform.position + enemy.transform.up + (this.transform.position - enemy.transform.position - enemy.transform.up) / 2f);
            CombatSystem.PlayBlock(enemy.transform.position + enemy.transform.up + (this.transform.position - enemy.transform.position - enemy.transform.up) / 2f, CombatSystem.hit_Pause);
            if (this.blockParticles)
                this.blockParticles.Play();
        }
        // Both branches report the hit as blocked.
        return true;
    }
}
