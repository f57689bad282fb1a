/*
 * While the camera is held, switches the player into the head's laser attack when the head's
 * cooldown is ready and the player is walking on ground.
 */
using UnityEngine;

public class BDSSCameraState : LockingCamera_CameraState {
    [SerializeField]
    private BdssHead bdssHead;
    [SerializeField]
    private BdssLaserAttack specialAttack;

    public override void DoCameraHold ()
    {
        base.DoCameraHold ();
        
        if (bdssHead.CanAttack () && Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK && Level_Controller.player.currentState.CheckGround ()) {
            Level_Controller.player.SetState (specialAttack);
        }
    }
}
