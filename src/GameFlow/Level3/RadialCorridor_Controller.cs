/*
 * A corridor joining two RadialDoor_Controllers. It reports which end room is current and how far
 * along it is. A player entering while neither end is current gets one end chosen at random.
 */
using UnityEngine;

using QuavoVio.Extensions;

namespace GameFlow.Level3 {
    public class RadialCorridor_Controller : Corridor_Controller {

        public RadialDoor_Controller From {
            get {
                return (RadialDoor_Controller)from;
            }
        }

        public RadialDoor_Controller To {
            get {
                return (RadialDoor_Controller)to;
            }
        }

        public override Room_Controller GetRoom() {
            if(from.room.Current) {
                return from.room;
            }
            if(to.room.Current) {
                return to.room;
            }
            return null;
        }

        /// <summary>
        /// The enemy's room is found by walking up its ancestors and is returned only if it is one
        /// of the corridor's two ends.
        /// </summary>
        public override Room_Controller GetRoom(Enemy_CharacterController enemy) {
            var room = enemy.GetComponentInAncestor<Room_Controller>();
            if(room == from.room || room == to.room) {
                return room;
            } else {
                return null;
            }
        }

        /// <summary>
        /// The from end is checked first; the result is 0 when neither room is current.
        /// </summary>
        public override float GetAmmount() {
            if(From.Room.Current) {
                return From.Room.CurrentRatio;
            }
            if(To.Room.Current) {
                return To.Room.CurrentRatio;
            }
            return 0;
        }

        /// <summary>
        /// Maps progress onto halves: the from room covers 0..0.5 and the to room 0.5..1. For
        /// example, ratio 0.4 in the to room gives 0.7. With neither room current the result is
        /// 0.5.
        /// </summary>
        public override float GetDoorAmmount() {
            if(From.Room.Current) {
                return From.Room.CurrentRatio*0.5f;
            }
            if(To.Room.Current) {
                return 0.5f + To.Room.CurrentRatio*0.5f;
            }
            return 0.5f;
        }

        void OnTriggerEnter(Collider other) {
            var player = other.GetComponent<Player_CharacterController>();
            if(player != null) {
                if(from.room.Current || to.room.Current) {
                    return;
                }
                // Random.value gives an even coin flip between the two ends.
                Level_Controller.CurrentRoom = (Random.value < 0.5f) ? from.room : to.room;
            }
        }


    }

}
