/*
 * Boss death state. On entry it plays one of two death cinematics, chosen by whether the
 * SLASH_QUEST8_DONE unlock value is above zero. Every frame it cancels horizontal velocity,
 * keeping vertical, while tilting the body along rotationCurve.
 */
using UnityEngine;
using GameFlow.Unlocks;

public class Quassy_Death_State : Quassy_State
{

    public AnimationCurve rotationCurve;
    public float rotationAngle = 30;

    public override void SetAdvancedState()
    {
        base.SetAdvancedState();

        if (Unlock_System.GetUnlock("SLASH_QUEST8_DONE").unlock_value > 0)
        {
            Quassy_Death_Trigger.ActivateQuassyDeath(true);
        }
        else
        {
            Quassy_Death_Trigger.ActivateQuassyDeath(false);
        }

        enemy.RigidBody.velocity = new Vector3(0, enemy.RigidBody.velocity.y, 0);
    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();

        enemy.RigidBody.velocity = new Vector3(0, enemy.RigidBody.velocity.y, 0);
    }

    public override void UpdateAnimation()
    {
        base.UpdateAnimation();

        // Time is divided by the duration's absolute value, so the curve is sampled from 0 to 1
        // across the state, while yaw stays at -30 degrees.
        enemy.transform.localEulerAngles = new Vector3(rotationCurve.Evaluate(currentTimeInOperation / Mathf.Abs(duration)) * rotationAngle, -30, 0);

        enemy.RigidBody.velocity = new Vector3(0, enemy.RigidBody.velocity.y, 0);
    }
}
