/*
 * A magnetic pickup that adds 2 to the player's health. With autoFollow, it homes on the level's
 * player without waiting for a trigger contact.
 */
using UnityEngine;

public class HealthPickup : MagneticPickup
{
    public bool autoFollow = true;

    public override void DoStartLogic()
    {
        if(autoFollow)
        {
            DoInRangeLogic();
            playerToFollow =  Level_Controller.player;
        }
    }

    public override void DoPickupLogic()
    {
        playerToFollow.CurrentHealth += 2;
    }
}
