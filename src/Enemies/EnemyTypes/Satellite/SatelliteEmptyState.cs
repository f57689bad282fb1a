/*
 * Idle satellite state with the standard valuation that, on each update until it succeeds, makes
 * the enemy's Orbit circle the enclosing room.
 */
using QuavoVio.Extensions;
using Terrain.Dynamic_Elements;
using UnityEngine;

namespace Enemies.EnemyTypes.Satellite {
    public class SatelliteEmptyState : EnemyState {
        private bool configured;

        public override float ValueState() {
            return standardValuation;
        }

        public override void UpdateBehaviour() {
            base.UpdateBehaviour();

            if(!configured) {
                Orbit orbit = enemy.GetComponent<Orbit>();
                Room_Controller room = this.GetComponentInAncestor<Room_Controller>();
                // If either component is missing, configured stays false and the lookup repeats
                // next frame.
                if(orbit && room) {
                    orbit.Around = room.transform;
                    configured = true;
                }
            }
        }
    }
}
