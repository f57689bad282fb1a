/*
 * A magnetic pickup that gives xpToGive experience on collection and can home on the level's
 * player from the start. When it comes into range, it kicks itself in a random direction scaled by
 * acceleration.
 */
using UnityEngine;

public class XPPickup : MagneticPickup
{
    public int xpToGive = 1;
    public bool autoFollow = true;

    public override void DoStartLogic()
    {
        if(autoFollow)
        {
            playerToFollow =  Level_Controller.player;
        }
    }

    public override void DoPickupLogic()
    {
        
        playerToFollow.ModifyXP(xpToGive);
    
    }

    public override void DoInRangeLogic()
    {
        RigidBody.velocity = UnityEngine.Random.insideUnitSphere * acceleration;
    }
}
