/*
 * Adds attackBoost to the player's damage boost on start and plays the level-up sound only when
 * the boost is positive. This class has no DoEnd of its own to take the boost back.
 */
using Audio;
using UnityEngine;

namespace Modifiers.Player.Permanent
{
    public class PermanentAttackModifier : Player_Modifier
    {

        [SerializeField]
        private int attackBoost = 4;

        public override void DoInit(Player_CharacterController player)
        {
            if (attackBoost > 0)
            {
                MainAudioController.PlaySound(SoundType.LevelUp);
            }
            player.damageBoost += attackBoost;
        }
    }
}
