/*
 * Hold-to-charge attack. Releasing the button after cancelPoint ends it early, and the fraction of
 * the attack's duration that was held becomes the launcher's launchAmount for the next throw.
 */
using UnityEngine;

public class Launchable_HoldAttack : AdvancedWeaponAttack
{
    public LaunchableWeaponController launcher;
    public InputButton toHold;


    public override bool CheckSet()
    {
        return launcher.canLaunch && base.CheckSet();
    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();
        if (!GameInput.IsPressed(toHold)  && currentTimeInOperation / duration > cancelPoint)
        {
            SetEndState();
        }
    }

    public override void SetEndState()
    {
        // Clamped to 0..1. For example, releasing at 0.6 of the duration throws with amount 0.6,
        // which GrenadeLaunchable uses to interpolate speed.
        launcher.launchAmount = Mathf.Clamp01(currentTimeInOperation / duration);
        if (nextState == null)
        {
            if (!goesIntoFall)
            {
                (CharacterState.player as Player_CharacterController).SetFall();
            }
            else
            {
                (CharacterState.player as Player_CharacterController).SetWalk();
            }
        }
        else
        {
            (CharacterState.player as Player_CharacterController).SetState(nextState);
        }
    }
}
