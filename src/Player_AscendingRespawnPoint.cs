/*
 * Registers with AscendingRespawn while enabled and caches its enclosing Room_Controller. It
 * forwards Update and LateUpdate every frame to drive the shared once-per-frame selection. Gizmos
 * show the chosen respawn.
 */
using UnityEngine;

using GameFlow.Level3;

using QuavoVio.Extensions;



public class Player_AscendingRespawnPoint : MonoBehaviour {

    Room_Controller room;

    public Room_Controller Room {
        get {
            return room;
        }
    }

    void OnEnable() {
        // The room is cached before registering because selection filters points by their room.
        room = this.GetComponentInAncestor<Room_Controller>();
        AscendingRespawn.RegisterRespawnPoint(this);
    }

    void Update() {
        AscendingRespawn.Update();
    }

    void LateUpdate() {
        AscendingRespawn.LateUpdate();
    }

    void OnDisable() {
        AscendingRespawn.UnregisterRespawnPoint(this);
    }

    void OnDestroy() {
        AscendingRespawn.UnregisterRespawnPoint(this);
    }

    void OnDrawGizmosSelected() {
        if(Player_RespawnPoint.closestRespawn) {

            Gizmos.color = Color.magenta;

            Gizmos.DrawWireSphere(Player_RespawnPoint.closestRespawn.position, 0.25f);

            Gizmos.color = Color.cyan;

            Gizmos.DrawWireCube(transform.position, new Vector3(0.25f,0.25f,0.25f));

            // The 2-unit downward line matches the offset that respawn selection measures from.
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(0,-2,0));

        }

    }

}
