/*
 * A higher jump whose upward speed follows a curve scaled by the upgradeable jumpSpeed, with
 * direct sideways control. Each frame the sideways velocity is rebuilt from input and the upward
 * speed is added on top. Letting go of jump early skips ahead on the curve to shorten the jump.
 * Landing goes to walking or fall recovery.
 */
using UnityEngine;

/// <summary>
/// Jump state for spring leg - allows to jump higher.
/// </summary>
public class SpringLeg_SpringJump_State : CharacterState
{
    /// <summary>
    /// Curve of the jump speed.
    /// </summary>
    public AnimationCurve jumpCurve;

    /// <summary>
    /// Movement speed of the character.
    /// </summary>
    public float airMoveSpeed = 10f;

    /// <summary>
    /// Maximum height of the jump.
    /// </summary>
    public UpgradeFloat jumpSpeed = new UpgradeFloat(25f, 0.2f, 0.2f, 0.2f);

    /// <summary>
    /// How short should the jump be if player "cuts" it short 
    /// </summary>
    public float jumpCutNormalized = 0.8f;

    public override void SetBehaviour()
    {
        upDir = CharacterState.player.gravityVector;
        CharacterState.player.currentNormal = CharacterState.player.gravityVector;
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {

            //sideways movement
            Vector3 axial = GameInput.GetAxisInput(CharacterState.player.gravityVector) * airMoveSpeed * CharacterState.player.speedFactor;


            // Air control does not accumulate: input replaces the velocity outright. With no
            // input, sideways motion stops at once, and OrthoNormalize normalizes upDir and makes
            // moveDir perpendicular to it.
            if (axial.magnitude > 0.05f)
            {
                moveDir = axial;
                CharacterState.player.RigidBody.velocity = moveDir;
            }
            else
            {
                CharacterState.player.RigidBody.velocity = Vector3.zero;
                Vector3.OrthoNormalize(ref upDir, ref moveDir);
            }
            CharacterState.player.gravityVector.Normalize();

            //if player let's go jump button jump height is cut
            if (!GameInput.IsPressed(InputButton.Jump) && currentTimeInOperation < (float)duration * jumpCutNormalized)
            {
              
                // Releasing jump early moves elapsed time to jumpCutNormalized of duration: with
                // duration 1 and a release at 0.3 s, time jumps to 0.8. The condition fails
                // afterwards, so the cut applies once.
                currentTimeInOperation = (float)duration * jumpCutNormalized;
            }


            //curve dependent speed
            float time = currentTimeInOperation / (float)duration;
            float jumpspeed = (1 - jumpCurve.Evaluate(time)) * (float)jumpSpeed;

            // The vertical part is added to the velocity set earlier in this call, so each frame's
            // upward speed is just (1 - curve) * jumpSpeed, which is 25 at a curve value of 0.
            CharacterState.player.RigidBody.velocity = CharacterState.player.RigidBody.velocity + CharacterState.player.gravityVector * jumpspeed * CharacterState.player.speedFactor;

            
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

    /// <summary>
    /// Left empty, so continued contact changes nothing; only new contacts reach the landing
    /// checks.
    /// </summary>
    public override void GroundCollisionStay(Collision collision)
    {
    }
}
