/*
 * Adds attackBoost to the player's damage boost on start and subtracts the same amount on end. The
 * boost returns to its earlier value as long as attackBoost does not change in between.
 */
using UnityEngine;

namespace Terrain.Triggers {
    public class AttackModifier : Player_Modifier {

        [SerializeField]
        private int attackBoost = 4;

        public override void DoInit(Player_CharacterController player) {
            player.damageBoost += attackBoost;
        }

        public override void DoEnd(Player_CharacterController player) {
            player.damageBoost -= attackBoost;
        }
    }
}
