/*
 * Checks the player's height each physics step and starts the level's respawn coroutine once when
 * the player drops more than 100 units below the current room's origin.
 */
using UnityEngine;

public class Player_Height_Respawner : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
		
	}
	
    bool respawning = false;
	void FixedUpdate () 
    {
        if(Level_Controller.player != null && Level_Controller.CurrentRoom != null)
        {
            if(!respawning) {
                Vector3 playerPos = Level_Controller.player.transform.position;
                if (playerPos.y < Level_Controller.CurrentRoom.transform.position.y - 100)
                {
                    StartCoroutine(Level_Controller._instance.RespawnPlayer(Level_Controller.player, 1));
                    respawning = true;
                    return;
                }
            }

            // The flag blocks new respawns until the player is back above the threshold. Example:
            // with the room at y = 0, a player at y = -101 triggers one respawn.
            if(respawning) {
                Vector3 playerPos = Level_Controller.player.transform.position;            
                if (playerPos.y > Level_Controller.CurrentRoom.transform.position.y - 100)
                {
                    respawning = false;
                }
            }
        }
	}
}
