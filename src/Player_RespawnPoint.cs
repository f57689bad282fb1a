/*
 * Every respawn point in the current room competes each frame, through shared statics, to be
 * nearest the player. closestRespawn updates only while the player is grounded, so it keeps the
 * nearest point from the last grounded frame, while closestAirRespawn updates regardless.
 * LateUpdate resets both distances to 1000 but keeps the transforms, so the winner is chosen anew
 * each frame, and a point farther than 1000 never wins.
 */
using QuavoVio.Extensions;
using UnityEngine;

public class Player_RespawnPoint : MonoBehaviour  {
    Room_Controller room;
    public static float closestDist = 1000;
    public static Transform closestRespawn;
    public static float closestAirDistance = 1000;
    public static Transform closestAirRespawn;

    // Use this for initialization
    void Start () 
    {
        room = this.GetComponentInAncestor<Room_Controller>();
    }

    public static void Clear()
    {
        closestRespawn = null;
        closestDist = 1000;
        closestAirRespawn = null;
        closestAirDistance = 1000;
    }

    void Update()
    {
        Player_CharacterController player = Level_Controller.player;

        // A deactivated winner is dropped from the slot.
        if (closestRespawn && !closestRespawn.gameObject.activeInHierarchy) {
            closestDist = 1000;
            closestRespawn = null;
        }

        if (!player)
        {
            return;
        }

        if (room == Level_Controller.CurrentRoom)
        {
            if (player.currentState.CheckGround())
            {
                float dist = (Level_Controller.player.transform.position - transform.position).magnitude;

                if (dist < closestDist)
                {
                    closestDist = dist;
                    closestRespawn = transform;
                }
            }
        }
        else if(closestRespawn == transform) 
        {
            closestDist = 1000;
            closestRespawn = null;
        }

        if (closestAirRespawn && !closestAirRespawn.gameObject.activeInHierarchy) {
            closestAirDistance = 1000;
            closestAirRespawn = null;
        }

        if (room == Level_Controller.CurrentRoom) {
            float dist = (Level_Controller.player.transform.position - transform.position).magnitude;

            if (dist < closestAirDistance) {
                closestAirDistance = dist;
                closestAirRespawn = transform;
            }
        }
        else if (closestAirRespawn == transform) {
            closestAirDistance = 1000;
            closestAirRespawn = null;
        }
    }

    void LateUpdate() {
        closestDist = 1000;
        closestAirDistance = 1000;
    }
}
