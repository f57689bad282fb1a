/*
 * Tilts the player's gravity toward this object's up direction. On start and on every update it
 * blends the state's up direction, the current normal and the gravity vector 20% toward
 * transform.up. On end it resets all three to world up.
 */
using UnityEngine;

public class Gravity_Modifier : Player_Modifier {
    private Vector3 stored_Vector;
    float interpolator = 0.2f;
    
    public override void DoInit(Player_CharacterController player)
    {
        player.currentState.upDir = Vector3.Slerp(player.currentState.upDir, this.transform.up, interpolator);
        player.currentNormal = Vector3.Slerp(player.currentNormal, this.transform.up, interpolator);
        player.gravityVector = Vector3.Slerp(player.gravityVector, this.transform.up, interpolator);
        
        
    }

    public override void DoUpdate(Player_CharacterController player)
    {
        player.currentState.upDir = Vector3.Slerp(player.currentState.upDir, transform.up, interpolator);
        player.currentNormal = Vector3.Slerp(player.currentNormal, transform.up, interpolator);
        player.gravityVector = Vector3.Slerp(player.gravityVector, transform.up, interpolator);
            
    }

    public override void DoEnd(Player_CharacterController player)
    {
        // Ending snaps back to world up instead of blending, so the return is immediate.
        player.gravityVector = Vector3.up;
        player.currentState.upDir = Vector3.up;
        player.currentNormal = Vector3.up;
    }

}
