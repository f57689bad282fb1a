/*
 * Handles an enemy hit on a lid-based blocker. On a parry or a block it can damage the enemy, then
 * knocks it down or stuns it. A parry plays parry effects and gives the enemy a
 * `Lid_Parry_Modifier`: an existing one is reinitialized, while a new one gets this blocker's
 * particles and is registered. A block can stun the player when the hit exceeds the lid's strength
 * and plays block effects. Both paths end by calling the lid's `DoBlock` and returning true.
 */
using UnityEngine;

public class Plank_Blocker : Lid_Blocker
{
    /// <summary>
    /// When true, blocking or parrying also deals `damageAmmount` of `damageType` damage.
    /// </summary>
    public bool doDamage;

    public CombatSystem.Damage_Type damageType;

    public int damageAmmount = 1;

    /// <summary>
    /// When true, the enemy is knocked down instead of hit-stunned, and damage is dealt at
    /// UNBLOCKABLE strength.
    /// </summary>
    public bool knockdown;

    public override bool DoBlock
    (
      Enemy_CharacterController enemy,
      CombatSystem.Hit_Strength strength
    )
    {
        PlaybockSound();
        // The cast reaches the `lid` field declared on `Lid_Blocker`.
        if (((Lid_Blocker)this).lid.isParrying)
        {
            if (this.doDamage)
            {
                CombatSystem.Hit_Strength hitStunResistance = enemy.hitStunResistance;
                if (this.knockdown)
                {
                    hitStunResistance = CombatSystem.Hit_Strength.UNBLOCKABLE;
                    // The direction argument is enemy position minus blocker position. The point
                    // is the midpoint between the enemy's position plus up and the blocker, so
                    // enemy (0,0,0), up (0,1,0) and blocker (2,1,0) give point (1,1,0).
                    CombatSystem.DoEnemyDamageWithPause(enemy, this.damageAmmount, hitStunResistance, this.damageType, enemy.transform.position + enemy.transform.up - (transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                    enemy.SetKnockDown();
                }
                else
                {
                    // In the plain stun case, the stun is set before damage; the knockdown case
                    // sets its state after damage.
                    enemy.SetHitStun();
                    CombatSystem.DoEnemyDamageWithPause(enemy, this.damageAmmount, hitStunResistance, this.damageType, enemy.transform.position + enemy.transform.up - (transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                }
            }
            else if (this.knockdown)
            {
                enemy.SetKnockDown();
            }
            else
            {
                enemy.SetHitStun();
            }
            MainAudioController.PlaySound(Audio.SoundType.Block, enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f);
            CombatSystem.PlayParry(enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f, CombatSystem.hit_Pause);
            Lid_Parry_Modifier lidParryModifier;
            // A repeat parry reinitializes the modifier already on the enemy instead of adding a
            // second one.
            if (enemy.GetComponent<Lid_Parry_Modifier>())
            {
                lidParryModifier = enemy.GetComponent<Lid_Parry_Modifier>();
                enemy.GetComponent<Lid_Parry_Modifier>().InitializeModifier(enemy);
            }
            else
            {
                // A new modifier gets this blocker's `particles` and is registered with the enemy
                // before use.
                enemy.gameObject.AddComponent<Lid_Parry_Modifier>();
                lidParryModifier = enemy.GetComponent<Lid_Parry_Modifier>();
                lidParryModifier.modifier_Particle = this.particles;
                enemy.AddModifier(lidParryModifier);
            }
        }
        else
        {
            if (doDamage)
            {
                CombatSystem.Hit_Strength hitStunResistance = enemy.hitStunResistance;
                if (this.knockdown)
                {
                    hitStunResistance = CombatSystem.Hit_Strength.UNBLOCKABLE;
                    CombatSystem.DoEnemyDamageWithPause(enemy, this.damageAmmount, hitStunResistance, this.damageType, enemy.transform.position + enemy.transform.up - (transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                    enemy.SetKnockDown();
                }
                else
                {
                    enemy.SetHitStun();
                    CombatSystem.DoEnemyDamageWithPause(enemy, this.damageAmmount, hitStunResistance, this.damageType, enemy.transform.position + enemy.transform.up - (transform.position + enemy.transform.up), enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f, true);
                }
            }
            else if (this.knockdown)
            {
                enemy.SetKnockDown();
            }
            else
            {
                enemy.SetHitStun();
            }
            // Integer comparison: the player is stunned only when the hit is strictly stronger
            // than the lid's upgraded `strengthToBlock`.
            if ((int)strength > (int)(CombatSystem.Hit_Strength)(UpgradeValue<CombatSystem.Hit_Strength>)((Lid_Blocker)this).lid.strengthToBlock)
                Level_Controller.player.SetHitStun();
            MainAudioController.PlaySound(Audio.SoundType.Block, enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f);
            CombatSystem.PlayBlock(enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f, CombatSystem.hit_Pause);
        }
        ((Lid_Blocker)this).lid.DoBlock();
        // Reports a block on both branches, after the lid's `DoBlock` has run.
        return true;
    }
}
