using UnityEngine;

/// <summary>
/// Something that stops hits (a shield, an armour plate). While blockerActive, an attack that
/// meets it first is blocked: DoBlock plays the block and returns true, and the attacker's code
/// then withholds the damage. Kinds override DoBlock and call this one to ask whether it blocks.
/// </summary>
public class HitBlocker : MonoBehaviour
{
    public bool blockerActive = true;

    /// <summary>
    /// Whether states may switch the blocker off (EnemyState.DeActivateBlockers); the others stay
    /// solid.
    /// </summary>
    public bool deactivatable = true;

    /// <summary>
    /// A player's blow against the blocker. With hitStun, the blow still staggers the enemy that
    /// wears the blocker; projectiles pass false.
    /// </summary>
    public virtual bool DoBlock(Player_CharacterController player, CombatSystem.Hit_Strength strength, bool hitStun = true)
    {
        if (!blockerActive)
        {
            return false;
        }

        // Sound and effect sit halfway between the attacker's chest and the blocker.
        Vector3 position = player.transform.position + player.transform.up + (transform.position - player.transform.position - player.transform.up) / 2f;
        MainAudioController.PlaySound(Audio.SoundType.Block, position);
        CombatSystem.PlayBlock(position, CombatSystem.hit_Pause_Light);

        if (hitStun)
        {
            Enemy_CharacterController owner = GetComponentInParent<Enemy_CharacterController>();
            if (owner && owner.IsAlive)
            {
                owner.SetHitStun();
            }
        }
        return true;
    }

    /// <summary>
    /// An enemy's blow against the blocker.
    /// </summary>
    public virtual bool DoBlock(Enemy_CharacterController enemy, CombatSystem.Hit_Strength strength)
    {
        if (!blockerActive)
        {
            return false;
        }

        Vector3 position = enemy.transform.position + enemy.transform.up + (transform.position - enemy.transform.position - enemy.transform.up) / 2f;
        MainAudioController.PlaySound(Audio.SoundType.Block, position);
        CombatSystem.PlayBlock(position, CombatSystem.hit_Pause_Light);
        return true;
    }
}
