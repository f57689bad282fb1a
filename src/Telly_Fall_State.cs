/*
 * Fall state that tracks its own horizontal velocity in currentVelocity and adds a fall speed
 * along -transform.up shaped by fallCurve. Input accelerates currentVelocity up to airMoveSpeed;
 * without input, drag slows it toward zero. While Jump is held, the fall uses fallSpeedMagnitude
 * (14 by default) and the first clip; when Jump is released, it uses fallSpeedSlowMagnitude (20 by
 * default) and the second clip. A ground hit, or staying ground contact, ends the fall in recovery
 * when the impact along gravity exceeds fallRecoverySpeedLimit, and in walk otherwise.
 */
using UnityEngine;

public class Telly_Fall_State : CharacterState {
    public AnimationCurve fallCurve;

    public float airMoveSpeed = 10f, fallSpeedMagnitude = 14f, fallSpeedSlowMagnitude = 20f;

    public float fallduration = 1f;

    private Vector3 currentVelocity = Vector3.zero;
    public float acceleration = 20f;
    public float drag = 20f;

    public override void SetBehaviour() {
        player.currentNormal = player.gravityVector;
        upDir = player.gravityVector;

        // Starts from the entry velocity minus its part along the normal, so horizontal momentum
        // carries into the fall.
        currentVelocity = player.RigidBody.velocity - Vector3.Project(player.RigidBody.velocity, player.currentNormal);
    }

    public override void UpdateBehaviour() {
        if (activeState) {
            upDir = player.gravityVector;
            // Any part along gravity is stripped on each update, so currentVelocity stays
            // horizontal.
            currentVelocity -= Vector3.Project(currentVelocity, player.gravityVector);

            Vector3 airMov = GameInput.GetAxisInput(player.gravityVector);
            airMov *= acceleration * Time.deltaTime * player.speedFactor;
            airMov -= Vector3.Project(airMov, player.gravityVector);
            Vector3 dragCompensation;

            if (airMov.magnitude > 0.05f) {
                //gravity compensation
                moveDir = airMov - Vector3.Dot(airMov, player.currentNormal) * player.currentNormal;

                player.RigidBody.velocity = moveDir ;
                // moveDir is scaled again by the step's length before being added, and the sum is
                // then capped at airMoveSpeed.
                currentVelocity += moveDir * airMov.magnitude;

                if (currentVelocity.magnitude > airMoveSpeed) {

                    currentVelocity.Normalize();
                    currentVelocity *= airMoveSpeed;
                }
            }
            else {
                player.RigidBody.velocity = Vector3.zero;

                Vector3.OrthoNormalize(ref moveDir, ref player.currentNormal);
                // Drag opposes currentVelocity at drag units per second, and snaps it to zero
                // instead of overshooting; e.g. drag 20 over a 0.02 second step removes 0.4, so a
                // speed of 0.3 becomes zero.
                dragCompensation = -currentVelocity;
                dragCompensation.Normalize();
                dragCompensation = dragCompensation * drag * Time.deltaTime * player.speedFactor;
                if (dragCompensation.magnitude > currentVelocity.magnitude) {
                    currentVelocity = Vector3.zero;
                }
                else {
                    currentVelocity += dragCompensation;
                }
            }

            // Time is clamped to fallduration and normalized to 0 to 1, then passed through
            // fallCurve here; the result goes through fallCurve again below.
            float normalizedTime = Mathf.Min(currentTimeInOperation, fallduration) / fallduration;
            normalizedTime = fallCurve.Evaluate(normalizedTime);
            float fallMagnitude = fallCurve.Evaluate(normalizedTime) * fallSpeedMagnitude;

            // Jump held keeps fallSpeedMagnitude; Jump released switches to
            // fallSpeedSlowMagnitude.
            if (!GameInput.IsPressed(InputButton.Jump))
                fallMagnitude = fallCurve.Evaluate(normalizedTime) * fallSpeedSlowMagnitude;

            // This replaces any velocity set earlier in this update.
            player.RigidBody.velocity = currentVelocity - player.transform.up * fallMagnitude * player.speedFactor;
        }
    }

    public override void GroundCollision(Collision collision) {
        foreach (ContactPoint contact in collision.contacts) {
            if (CheckGround()) {
                //do a raycast to see if we hit the ground
                Vector3 currentGroundNormal = GetGroundNormal(contact.point, transform.position + transform.up / 2f);

                upDir = player.gravityVector;
                // Unlike on entry, currentNormal here comes from GetGroundNormal instead of
                // gravityVector.
                player.currentNormal = currentGroundNormal;

                if (Vector3.Project(collision.relativeVelocity, player.gravityVector).magnitude > fallRecoverySpeedLimit) {
                    player.SetFallRecovery();
                }
                else {
                    player.SetWalk();
                }
            }
        }
    }

    /// <summary>
    /// Repeats the landing choice for contacts that persist, so a contact that is already touching
    /// when CheckGround becomes true still ends the fall.
    /// </summary>
    public override void GroundCollisionStay(Collision collision) {
        if (CheckGround()) {
            if (Vector3.Project(collision.relativeVelocity, player.gravityVector).magnitude > fallRecoverySpeedLimit) {
                player.SetFallRecovery();
            }
            else {
                player.SetWalk();
            }
        }
    }

    public override void UpdateAnimation() {
        if (activeState) {
            if (GameInput.IsPressed(InputButton.Jump)) {
                if (!player.model.GetComponent<Animation>().IsPlaying(animations[0].name)) {
                    // animationLoops appears twice, so speed equals loops squared times clip
                    // length over fallduration; e.g. 2 loops, a 0.5 second clip and a 1 second
                    // fall give speed 2.
                    animationsSpeeds[0] = animationLoops * animations[0].length / fallduration * animationLoops;
                    player.model_animation[animations[0].name].speed = animationsSpeeds[0] * player.speedFactor;

                    player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1f / player.speedFactor));
                }
            }
            else {
                if (!player.model.GetComponent<Animation>().IsPlaying(animations[1].name)) {
                    animationsSpeeds[1] = animationLoops * animations[1].length / fallduration * animationLoops;
                    player.model_animation[animations[1].name].speed = animationsSpeeds[1] * player.speedFactor;

                    player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1f / player.speedFactor));
                }
            }
        }
    }
}
