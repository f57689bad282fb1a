/*
 * Collectible arm that starts a time warp through TimeWrapper.WarpTime, using the upgraded
 * timeStop value, while the wearer stands still in the walk state with control. In every other
 * case it ends the warp. hasDoneTime and TimeWarpDisposer track the single active warp: DoTime
 * starts one only when none is held, and ResetTime disposes it only when one is.
 */
using System;
using UnityEngine;

public class ClockworkArm_Controller : CollectiblePart
{
    public bool hasDoneTime;
    private IDisposable TimeWarpDisposer;
    public float timeStopped = 0.8f;
    public UpgradeFloat timeStop;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[]
            {
                timeStop
            };
        }
    }

    public override void PartIsCollected()
    {
        // Any held warp is disposed before a new one starts, so collecting never stacks two.
        ResetTime();
        DoTime();
    }

    void DoTime()
    {
        if (!hasDoneTime)
        {
            hasDoneTime = true;
            var timeStopped = timeStop.Value;
            TimeWarpDisposer = TimeWrapper.WarpTime(timeStopped);
        }
    }

    void ResetTime()
    {
        if (hasDoneTime)
        {
            hasDoneTime = false;
            TimeWarpDisposer.Dispose();
            TimeWarpDisposer = null;
        }
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (!isCollectible)
        {
            Player_CharacterController player = transform.parent.GetComponent<Player_CharacterController>();
            if (player.currentState.stateType == CharacterState.StateType.WALK)
            {
                // A speed under 0.1 counts as standing still, and losing control also ends the
                // warp.
                if (player.RigidBody.velocity.magnitude < 0.1f && Game_Controller.isInControl)
                {
                    DoTime();
                }
                else
                {
                    ResetTime();
                }
            }
            else
            {
                ResetTime();
            }
        }
        else
        {
            ResetTime();
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Ends the warp on destruction so it does not outlive the part.
        ResetTime();
    }
}
