/*
 * Falling state that steers the character sideways from input and pulls it down along a curve.
 * SetBehaviour keeps the sideways part of the incoming velocity. Each frame, UpdateBehaviour
 * accelerates, drags and clamps that sideways velocity, then adds the fall speed. Both collision
 * callbacks run the same test on each contact: a wall-like surface starts hangingState when
 * hanging is allowed, and ground leads to walking or fall recovery.
 */
using UnityEngine;

/// <summary>
/// Character is in constant falling the only state that prevents falling, logic part
/// </summary>
public class SpidyBoots_Fall_State : CharacterState {

    /// <summary>
	/// The fall curve.
	/// </summary>
	public AnimationCurve fallCurve;
	/// <summary>
	/// The speed of the falling
	/// </summary>
	public float fallSpeedMagnitude = 14f;
    /// <summary>
	/// The speed of the falling with jump released
	/// </summary>
	public float fallSpeedSlowMagnitude = 20f;
    /// <summary>
	/// The falling duration at the start
	/// </summary>
	public float fallduration = 1f;
    /// <summary>
	/// The move speed while falling.
	/// </summary>
	public float airMoveSpeed = 10f;
    /// <summary>
	/// The current velocity of the character
	/// </summary>
	Vector3 currentVelocity = Vector3.zero;
    /// <summary>
	/// The acceleration on x and y axis
	/// </summary>
	public float acceleration = 20f;
    /// <summary>
    /// The deceleration in empty inputs
    /// </summary>
    public float drag = 20f;
    /// <summary>
	/// The caracter state that is returned when the player is on a ground with normals that permit him to hang
	/// </summary>
	public CharacterState hangingState;
    public override void SetBehaviour()
    {
        CharacterState.player.currentNormal = CharacterState.player.gravityVector;
        upDir = CharacterState.player.gravityVector;

        // currentNormal was just set to gravityVector, so this keeps only the velocity across the
        // gravity axis. Sideways momentum from the previous state carries into the fall, and the
        // vertical part is dropped.
        currentVelocity = CharacterState.player.RigidBody.velocity - Vector3.Project(CharacterState.player.RigidBody.velocity, CharacterState.player.currentNormal);

    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {
            upDir = CharacterState.player.gravityVector;
            // Removes any gravity-axis component each frame so currentVelocity stays purely
            // sideways; vertical motion comes only from the fall speed added at the end.
            currentVelocity -= Vector3.Project(currentVelocity, CharacterState.player.gravityVector);
            //Dealing with the input
            Vector3 axial = GameInput.GetAxisInput(CharacterState.player.gravityVector) * acceleration * Time.deltaTime * CharacterState.player.speedFactor;
            // The input step is acceleration * deltaTime * speedFactor long, for example 20 * 0.02
            // * 1 = 0.4 for an input of length 1. It is flattened across the gravity axis.
            axial -= Vector3.Project(axial, CharacterState.player.gravityVector);

            if (axial.magnitude > 0.05f)
            {
                moveDir = axial - Vector3.Dot(axial, CharacterState.player.currentNormal) * CharacterState.player.currentNormal;

                CharacterState.player.RigidBody.velocity = moveDir;
                // moveDir is close to axial, so the added step grows with the square of the input
                // step: with the 0.4 step above, the velocity gains 0.16 per frame, capped next at
                // airMoveSpeed.
                currentVelocity += moveDir * axial.magnitude;
                if (currentVelocity.magnitude>airMoveSpeed)
                {
                    currentVelocity.Normalize();
                    currentVelocity *= airMoveSpeed;
                }
            }
            else
            {
                CharacterState.player.RigidBody.velocity = Vector3.zero;
                Vector3.OrthoNormalize(ref moveDir, ref CharacterState.player.currentNormal);


                Vector3 dragVec = -currentVelocity;

                dragVec.Normalize();
                dragVec = dragVec * drag * Time.deltaTime * CharacterState.player.speedFactor;
                // Drag removes drag * deltaTime * speedFactor of speed per frame, which is 20 *
                // 0.02 = 0.4 with defaults. A shorter velocity, such as 0.3, is set to zero rather
                // than pushed the other way.
                if (dragVec.magnitude > currentVelocity.magnitude)
                    currentVelocity = Vector3.zero;
                else
                    currentVelocity += dragVec;
            }

            // Elapsed time is clamped to fallduration and normalized to 0..1, so the curve holds
            // its last value after fallduration. The result is then fed through the curve a second
            // time to get the speed factor.
            float fallCurveTime = fallCurve.Evaluate(Mathf.Min(currentTimeInOperation, fallduration) / fallduration);
            float fallspeed = fallCurve.Evaluate(fallCurveTime) * fallSpeedMagnitude;

            // Releasing jump switches the multiplier to fallSpeedSlowMagnitude, 20 instead of 14
            // with defaults.
            if (!GameInput.IsPressed(InputButton.Jump))
            {
                fallspeed = fallCurve.Evaluate(fallCurveTime) * fallSpeedSlowMagnitude;
            }

            // This assignment replaces the velocities written earlier in this call; the fall part
            // points against the transform's up axis.
            CharacterState.player.RigidBody.velocity = currentVelocity - CharacterState.player.transform.up * fallspeed * CharacterState.player.speedFactor;
        }
    }

    public override void GroundCollision(Collision collision)
    {
        foreach (ContactPoint contactPoint in collision.contacts)
        {
            Vector3 newNormal = GetGroundNormal(contactPoint.point, transform.position + transform.up / 2);

            // Hanging needs canHang, a surface not tagged Unclimbable, more than 0.1 s in this
            // state and a normal between 55 and 135 degrees from gravityVector; a plain wall at 90
            // degrees qualifies. The loop keeps testing later contacts even after a state change.
            if (SpidyBoots_Controller.canHang && contactPoint.otherCollider.tag != "Unclimbable"
                && currentTimeInOperation> .1f && Vector3.Angle(newNormal, CharacterState.player.gravityVector) > 55f 
                && Vector3.Angle(newNormal, CharacterState.player.gravityVector) < 135f)
            {
                CharacterState.player.currentNormal = newNormal;
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.SetState(hangingState);
            }
            else if (CheckGround())
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = newNormal;
                // Landing speed is the relative velocity projected on the gravity axis; above
                // fallRecoverySpeedLimit the player goes to fall recovery, otherwise to walking.
                if (Vector3.Project(collision.relativeVelocity, CharacterState.player.gravityVector).magnitude > CharacterState.fallRecoverySpeedLimit)
                    CharacterState.player.SetFallRecovery();
                else
                    CharacterState.player.SetWalk();
            }
        }
    }

    /// <summary>
    /// Repeats the enter checks on every frame of contact, so a wall touched during the first 0.1 s
    /// still starts a hang once that time has passed.
    /// </summary>
    public override void GroundCollisionStay(Collision collision)
    {
        foreach (ContactPoint contactPoint in collision.contacts)
        {
            Vector3 newNormal = GetGroundNormal(contactPoint.point, transform.position + transform.up / 2);

            if (SpidyBoots_Controller.canHang && contactPoint.otherCollider.tag != "Unclimbable" 
                && currentTimeInOperation > .1f && Vector3.Angle(newNormal, CharacterState.player.gravityVector) > 55f
                && Vector3.Angle(newNormal, CharacterState.player.gravityVector) < 135f)
            {
                CharacterState.player.currentNormal = newNormal;
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.SetState(hangingState);
            }
            else if (CheckGround())
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = newNormal;
                if (Vector3.Project(collision.relativeVelocity, CharacterState.player.gravityVector).magnitude > CharacterState.fallRecoverySpeedLimit)
                    CharacterState.player.SetFallRecovery();
                else
                    CharacterState.player.SetWalk();
            }
        }
    }

    public override void UpdateAnimation()
    {
        if (activeState)
        {

            if (GameInput.IsPressed(InputButton.Jump))
            {
                //transitioning state
                if (!CharacterState.player.model.GetComponent<Animation>().IsPlaying(animations[0].name))
                {
                    // Playback speed is animationLoops squared times clip length over
                    // fallduration, then scaled by speedFactor: 2 loops, a 0.5 s clip and
                    // fallduration 1 give 2. The cross-fade time is divided by speedFactor.
                    animationsSpeeds[0] = (animationLoops * animations[0].length/ fallduration) * animationLoops;
                    CharacterState.player.model_animation[animations[0].name].speed = animationsSpeeds[0] * CharacterState.player.speedFactor;
                    CharacterState.player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed*(1 / CharacterState.player.speedFactor));
                }

            }
            else
            {
                //transitioning state
                if (!CharacterState.player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
                {
                    animationsSpeeds[1] = (animationLoops * animations[1].length / fallduration) * animationLoops;
                    CharacterState.player.model_animation[animations[1].name].speed = animationsSpeeds[1] * CharacterState.player.speedFactor;
                    CharacterState.player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / CharacterState.player.speedFactor));
                }
            }

        }
    }
}
