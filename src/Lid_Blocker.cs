/*
 * Handles hits that land on a lid shield. Hits from the player are never blocked, while every
 * enemy hit is absorbed and stuns the attacker. When the linked Lid_Controller reports a parry,
 * the enemy also gets a Lid_Parry_Modifier and a parry effect plays. Otherwise a normal block
 * effect plays, and the player is stunned too if the hit is stronger than the lid's upgraded block
 * strength.
 */
using UnityEngine;

public class Lid_Blocker : HitBlocker
{
    public Lid_Controller lid;
    public GameObject particles;
    public AudioClip[] blockSound;

    /// <summary>
    /// Returning false lets the player's own hits pass through, and the hitStun flag is ignored.
    /// </summary>
    public override bool DoBlock(Player_CharacterController player, CombatSystem.Hit_Strength strength, bool hitStun = true)
    {
        return false;
    }

    public override bool DoBlock(Enemy_CharacterController enemy, CombatSystem.Hit_Strength strength)
    {
        lid.DoBlock();
        PlaybockSound();
        if (lid.isParrying)
        {
            enemy.SetHitStun();
            // The effect point is halfway between the blocker and a point one unit above the
            // enemy: an enemy at the origin with up (0, 1, 0) and a blocker at (0, 1, 2) give (0,
            // 1, 1).
            MainAudioController.PlaySound(Audio.SoundType.Block, enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position-enemy.transform.up)/2);
            CombatSystem.PlayParry(enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2, CombatSystem.hit_Pause);
            Lid_Parry_Modifier mod;
            // An enemy that is parried again reuses and reinitialises its existing modifier
            // instead of getting a second one.
            if (enemy.GetComponent<Lid_Parry_Modifier>())
            {
                mod = enemy.GetComponent<Lid_Parry_Modifier>();
                enemy.GetComponent<Lid_Parry_Modifier>().InitializeModifier(enemy);
            }
            else
            {
                enemy.gameObject.AddComponent<Lid_Parry_Modifier>();
                mod = enemy.GetComponent<Lid_Parry_Modifier>();
                mod.modifier_Particle = particles;
                enemy.AddModifier(mod);
            }
        }
        else
        {
            enemy.SetHitStun();
            if (strength > (CombatSystem.Hit_Strength)(UpgradeValue<CombatSystem.Hit_Strength>) lid.strengthToBlock)
            {
                Level_Controller.player.SetHitStun();
            }
            MainAudioController.PlaySound(Audio.SoundType.Block, enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position-enemy.transform.up)/2);
            CombatSystem.PlayBlock(enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2, CombatSystem.hit_Pause);
        }
        return true;
    }

    protected void PlaybockSound()
    {
        if (blockSound != null)
            Level_Controller.player.currentState.PlaySound(Level_Controller.player.audioSource, blockSound, Level_Controller.player.currentState.StartAudio);
    }
}
