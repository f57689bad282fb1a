/*
 * Pushes the player along this object's forward direction. On start it forces a run, disables
 * input and blends the move direction and facing 40% toward forward. Each update repeats that
 * blend while the player stays in the run state, and the modifier removes itself from the player
 * once the state changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boost_Modifier : Player_Modifier
{
    private Vector3 forwardVect;
    private float interpolator = .4f;
    private float boostLength = 0.5f;

    public override void DoInit(Player_CharacterController player)
    {
        modifierLength = boostLength;
        forwardVect = transform.forward;
        // Slerp with 0.4 covers 40% of the remaining angle per call, so the repeated calls in
        // DoUpdate converge on forward instead of snapping to it.
        player.currentState.moveDir = Vector3.Slerp(player.currentState.moveDir, transform.forward, interpolator);
        player.transform.rotation = Quaternion.Slerp(player.transform.rotation, 
            Quaternion.LookRotation( transform.forward, transform.up ), interpolator);
        player.SetRun();
        player.currentState.canInput = false;

    }

    public override void DoUpdate(Player_CharacterController player)
    {
        if (Level_Controller.player.currentState.stateType == CharacterState.StateType.RUN)
        {
            player.currentState.moveDir = Vector3.Slerp(player.currentState.moveDir, transform.forward, interpolator);
            player.transform.rotation = Quaternion.Slerp(player.transform.rotation,
                Quaternion.LookRotation(transform.forward, transform.up), interpolator);
            player.currentState.canInput = false;
            // Holds the run state's time-in-operation at zero for as long as the boost keeps
            // applying.
            player.currentState.currentTimeInOperation = 0;
        }
        else
        {
            player.RemoveModifier(this);
        }
    }

    public override void DoEnd(Player_CharacterController player)
    {
    }

    IEnumerator SlowdownEffect()
    {
        var disposer = TimeWrapper.WarpTime(0.5f);
        yield return new WaitForSeconds(0.1f);
        disposer.Dispose();
        StopAllCoroutines();
    }
}
