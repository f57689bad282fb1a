/*
 * Freezes a platform by setting its movementScaleTime to zero at Start. The saved value is
 * restored once, on the first physics step where the enclosing RadialRoom_Controller reports all
 * enemies defeated.
 */
using UnityEngine;

using QuavoVio.Extensions;


namespace GameFlow.Level3 {
    public class ActivateBehaviourOnNoEnemies : MonoBehaviour {
        public MovablePlatform toEnable;

        RadialRoom_Controller room;

        bool done = false;
        float originalTime;

        void Start() {
            originalTime = toEnable.movementScaleTime;
            toEnable.movementScaleTime = 0;
        }

        void FixedUpdate() {
            // The room is looked up lazily on the first physics step and then cached.
            if (room == null) {
                room = gameObject.GetComponentInAncestor<RadialRoom_Controller>();
            }

            if (!done && room.AllEnemiesDefeated()) {
                done = true;
                toEnable.movementScaleTime = originalTime;
            }
        }
    }


}
