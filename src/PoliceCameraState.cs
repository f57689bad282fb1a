/*
 * While the locking camera is held, switches the player into the police head's wave attack once
 * the head's cooldown is ready and the player is walking on the ground.
 */
using UnityEngine;

public class PoliceCameraState : LockingCamera_CameraState 
{
    [SerializeField]
    PoliceHead policeHead;
    [SerializeField]
    PoliceHead_WaveAttack specialAttack;
    public override void DoCameraHold()
    {
        base.DoCameraHold();
        if( policeHead.CanAttack() && Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK
            && Level_Controller.player.currentState.CheckGround() )
        {
            Level_Controller.player.SetState(specialAttack);
        }
    }
}
