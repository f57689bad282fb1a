/*
 * Pushes the character off a wall along moveDir while a curve eases off the speed along
 * gravityVector. On entry the horizontal and vertical speeds are read from SpidyBoots_Controller,
 * replacing the inspector values. Landing leads to walking or fall recovery, and surfaces more
 * than 100 degrees from gravityVector end the jump in a fall.
 */
using UnityEngine;

/// <summary>
/// Gives a jump impulse from a hanging position in a wall, logic part
/// </summary>
public class SpidyBoots_WallJump_State : CharacterState
{
    /// <summary>
    /// The jump impulse curve.
    /// </summary>
    public AnimationCurve jumpCurve;
    /// <summary>
    /// The move speed affected by the jump
    /// </summary>
    public float moveSpeed = 5f;
    /// <summary>
    /// The jump magnitude
    /// </summary>
    public float jumpSpeedMagnitude = 15f;
    public override void SetBehaviour()
    {
        upDir = CharacterState.player.gravityVector;
        CharacterState.player.currentNormal = CharacterState.player.gravityVector;
        moveSpeed = (float)GetComponent<SpidyBoots_Controller>().horizontalJumpSpeed;
        jumpSpeedMagnitude = (float)GetComponent<SpidyBoots_Controller>().verticalJumpSpeed;
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {
            // gravityVector is normalized in place so the vertical speed equals the curve term
            // times jumpSpeedMagnitude.
            CharacterState.player.gravityVector.Normalize();
            //curve dependent speed
            float time = currentTimeInOperation / (float)duration;
            // Speed fades as the curve rises. With duration 0.5 and 0.25 s elapsed, time is 0.5,
            // and a curve value of 0.4 gives 0.6 * 15 = 9.
            float jumpspeed = (1 - jumpCurve.Evaluate(time)) * jumpSpeedMagnitude;

            // moveDir is never assigned in this class, and only the vertical term is scaled by
            // speedFactor.
            CharacterState.player.RigidBody.velocity = moveDir * moveSpeed + CharacterState.player.gravityVector * jumpspeed * CharacterState.player.speedFactor;
        }
    }

    public override void GroundCollision(Collision collision)
    {
        foreach (ContactPoint contactPoint in collision.contacts)
        {
            Vector3 newNormal = GetGroundNormal(contactPoint.point, transform.position + transform.up / 2);

            if (CheckGround())
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = CharacterState.player.gravityVector;
                if (Vector3.Project(collision.relativeVelocity, CharacterState.player.gravityVector).magnitude > CharacterState.fallRecoverySpeedLimit)
                    CharacterState.player.SetFallRecovery();
                else
                    CharacterState.player.SetWalk();
            }
            else if (Vector3.Angle(newNormal, CharacterState.player.gravityVector) > 100)
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = CharacterState.player.gravityVector;
                CharacterState.player.SetFall();
            }
        }
    }
}
