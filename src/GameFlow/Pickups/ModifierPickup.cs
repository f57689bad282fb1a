/*
 * A magnetic pickup that, when collected, clones each configured Player_Modifier prefab at the
 * player's position and rotation and attaches each clone to the followed player. It also exposes
 * its serialized danger level as read-only.
 */
using UnityEngine;

namespace GameFlow.Pickups {
    public class ModifierPickup : MagneticPickup, ISpawnable {
        [SerializeField]
        private int dangerLevel;

        public int DangerLevel {
            get {
                return dangerLevel;
            }
        }

        [SerializeField]
        private Player_Modifier[] modifiers;
        
        public override void DoPickupLogic()
        {
            base.DoPickupLogic();

            Transform playerTransform = playerToFollow.transform;

            // An empty modifiers array collects nothing beyond the base pickup logic.
            foreach(Player_Modifier modifierPickup in modifiers)
            {
                Player_Modifier newModifier = 
                    (Player_Modifier)Instantiate(modifierPickup, playerTransform.position, playerTransform.rotation);
            
                playerToFollow.AddModifier(newModifier);
            }
        }
    }
}
