/*
 * When run, adds mod to the level's player and reparents the modifier under the player's
 * transform.
 */
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Takes/Event: Add Player Modifier")]
    public class AddModifier : EventBehaviour
    {
        public Player_Modifier mod;

        public override bool RunIfSkipping
        {
            get
            {
                return true;
            }
        }

        public override void Run()
        {
            Level_Controller.player.AddModifier(mod);
            mod.transform.parent = Level_Controller.player.transform;
        }
    }
}
