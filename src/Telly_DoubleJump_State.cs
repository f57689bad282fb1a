/*
 * Double jump state that sets velocity directly on each update: horizontal input scaled by
 * airMoveSpeed, plus a push along gravityVector shaped by jumpCurve. Entering it copies the
 * upgraded jump length into jumpSpeedMagnitude and spends Telly_Controller's canDoubleJump, which
 * CheckSet requires. Ground contact ends the state in fall recovery or walk, depending on impact
 * speed.
 */
using UnityEngine;

public class Telly_DoubleJump_State : CharacterState {
    public AnimationCurve jumpCurve;

    public float airMoveSpeed = 10f, jumpSpeedMagnitude = 15f;
    public float jumpCutNormalized = 0.8f;

    public override void SetBehaviour() {
        upDir = player.gravityVector;
        player.currentNormal = player.gravityVector;
        jumpSpeedMagnitude = GetComponent<Telly_Controller>().GetJumpLengths();
        GetComponent<Telly_Controller>().canDoubleJump = false;
    }

    public override void UpdateBehaviour() {
        if (activeState) {
            Vector3 airMov = GameInput.GetAxisInput(player.gravityVector);
            airMov *= airMoveSpeed * player.speedFactor;
            if (airMov.magnitude > 0.05f) {
                moveDir = airMov;
                player.RigidBody.velocity = moveDir;
            }
            else {
                player.RigidBody.velocity = Vector3.zero;

                Vector3.OrthoNormalize(ref upDir, ref moveDir);
            }

            player.gravityVector.Normalize();

            float normalizedTime = currentTimeInOperation / (float)duration;
            // The push fades as the curve rises; e.g. a curve value of 0.25 leaves 0.75 of
            // jumpSpeedMagnitude.
            float jumpMagnitude = (1 - jumpCurve.Evaluate(normalizedTime)) * jumpSpeedMagnitude;

            // This is added on top of the horizontal velocity set above, and is scaled by
            // speedFactor like the input.
            player.RigidBody.velocity = player.RigidBody.velocity + player.gravityVector * jumpMagnitude * player.speedFactor;
        }
    }

        public override void GroundCollision(Collision collision) {
        foreach (ContactPoint contact in collision.contacts) {
            //do a raycast to see if we hit the ground
            Vector3 currentGroundNormal = GetGroundNormal(contact.point, transform.position + transform.up / 2f);

            if (CheckGround()) {
                upDir = player.gravityVector;
                player.currentNormal = player.gravityVector;

                // Only the part of the impact velocity along gravity is compared with
                // fallRecoverySpeedLimit, so a fast sideways contact still ends in walk.
                if (Vector3.Project(collision.relativeVelocity, player.gravityVector).magnitude > fallRecoverySpeedLimit) {
                    player.SetFallRecovery();
                }
                else {
                    player.SetWalk();
                }
            }

            //if we're not grouded but some collider hit us, we want to fall
            else if (Vector3.Angle(currentGroundNormal, player.gravityVector) > 100f) {
                upDir = player.gravityVector;
                player.currentNormal = player.gravityVector;

                player.SetFall();
            }
        }
    }

    /// <summary>
    /// Left empty so that lingering contacts cause no transitions during the jump.
    /// </summary>
    public override void GroundCollisionStay(Collision collision) { }

    public override bool CheckSet() {

        if (GetComponent<Telly_Controller>().canDoubleJump)
            return true;

        return false;
    }

}
