/*
 * Spawn state that, on every update until both components are found, points the enemy's Orbit at
 * the enclosing Room_Controller's transform, then sets configured so the lookup stops.
 */
using QuavoVio.Extensions;
using Terrain.Dynamic_Elements;

namespace Enemies.EnemyTypes.Satellite {
    public class Satellite_Spawn_State : EnemyState {
        private bool configured;
        public override void UpdateBehaviour() {
            base.UpdateBehaviour();
            if (!configured) {
                Orbit orbit = enemy.GetComponent<Orbit>();
                Room_Controller room = this.GetComponentInAncestor<Room_Controller>();
                if (orbit && room) {
                    orbit.Around = room.transform;
                    configured = true;
                }
            }
        }
    }
}
