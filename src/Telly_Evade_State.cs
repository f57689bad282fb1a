/*
 * Ground or air evade state that dashes along the input direction, or backflips opposite the last
 * move direction when input is near zero. Ground evades load speeds and lengths from
 * Telly_Controller upgrades. Air evades keep their inspector values and spend canAirEvade, which
 * CheckSet requires only for air evades. Each update keeps an invulnerability modifier alive up to
 * a threshold, and sets velocity from the evade or backflip curve with its part along the current
 * normal removed. While a ground evade is off the ground, a capped fall is added. Past two thirds
 * of the length (evade) or half (backflip), the state falls when unsupported; otherwise it walks
 * or falls once the full length is exceeded.
 */
using UnityEngine;
using Camera_GUI.GUI.HUD;

public class Telly_Evade_State : CharacterState {
    protected bool backFlip;

    public float backFlip_Length;

    public float evade_Speed = 30f;
    public float evade_Length = 20f;
    public float backFlip_Speed = 20f;

    /// <summary>
    /// Static, so the fall build-up is shared by every evade state instance; SetBehaviour resets it
    /// to zero on each entry.
    /// </summary>
    public static float currentFall = 0.0f;
    public static float fallSpeed = 15.0f;
    public static float fallAcceleration = 40.0f;

    public bool isAirEvade = false;

    public AnimationCurve backFlipCurve;
    public AnimationCurve evadeCurve;

    public override void SetBehaviour() {
        if (isAirEvade) {
            GetComponent<Telly_Controller>().canAirEvade = false;
        }
        else {
            evade_Speed = GetComponent<Telly_Controller>().GetEvadeSpeeds();
            evade_Length = GetComponent<Telly_Controller>().GetEvadeLengths();
            backFlip_Speed = GetComponent<Telly_Controller>().GetBackflipSpeeds();
            backFlip_Length = GetComponent<Telly_Controller>().GetBackflipLengths();
        }

        currentFall = 0.0f;
        player.RigidBody.mass = 1f;
        Vector3 moving = GameInput.GetAxisInput(player.gravityVector);
        // Removes the component along the surface normal, so only movement across the surface
        // counts.
        moving = moving - Vector3.Dot(moving, player.currentNormal) * player.currentNormal;
        // Near-zero input picks a backflip; moveDir then keeps its previous value, which the
        // backflip reverses.
        if (moving.magnitude < 0.05f) {
            backFlip = true;
        }
        else {
            backFlip = false;
            moveDir = moving;
        }
          moveDir.Normalize();

        // Sets the speed so that animationLoops plays of the clip fit the move length; e.g. 2
        // loops of a 0.5 second clip over a length of 0.5 give speed 2.
        animationsSpeeds[0] = animationLoops * animations[0].length / evade_Length;
        player.model_animation[animations[0].name].speed = animationsSpeeds[0] * player.speedFactor;

        animationsSpeeds[1] = animationLoops * animations[1].length / backFlip_Length;
        player.model_animation[animations[1].name].speed = animationsSpeeds[1] * player.speedFactor;
    }

	public override void UpdateBehaviour () {
        if (activeState) {
            float length = evade_Length;

            Vector3 direction = moveDir;

            if (backFlip) {
                length = backFlip_Length;
                direction = -moveDir;
            }

            // Invulnerability lasts for two thirds of an evade or half of a backflip.
            float threshold = length * 2 / 3;
            if (backFlip) {
                threshold = length / 2;
            }

            foreach (Vector2 frames in invulnerabilityThresholds) {
                // The modifier is refreshed on each update with the time left until the threshold;
                // e.g. a threshold of 10 at time 4 gives a length of 6.
                if (currentTimeInOperation > 0 && currentTimeInOperation < threshold) {

                    if (player.GetComponent<StateInvulnerability_Modifier>()) {
                        player.GetComponent<StateInvulnerability_Modifier>().timeEllapsed = 0;
                        player.GetComponent<StateInvulnerability_Modifier>().modifierLength = threshold - currentTimeInOperation;
                    }
                    else {
                        // The modifier is added and registered with the player once; later updates
                        // find it and only reset its timing.
                        player.gameObject.AddComponent<StateInvulnerability_Modifier>();
                        player.AddModifier(player.GetComponent<StateInvulnerability_Modifier>());
                        player.GetComponent<StateInvulnerability_Modifier>().timeEllapsed = 0;
                        player.GetComponent<StateInvulnerability_Modifier>().modifierLength = threshold - currentTimeInOperation;
                    }
                }


            }

            // The rest of this update still runs after a SetFall or SetWalk call here, so velocity
            // is still set below.
            if (backFlip) {
                if (currentTimeInOperation > length / 2) {
                    if (!CheckGround() && !isAirEvade) {
                        player.SetFall();
                    }
                    else if (currentTimeInOperation > length) {
                        if (!isAirEvade) {
                            player.SetWalk();
                        }
                        else {
                            player.SetFall();
                        }
                    }
                }

                player.RigidBody.velocity = Vector3.zero;

                // During a ground evade off the ground, fall speed along -currentNormal is added
                // to the curve-shaped dash, whose part along the normal is removed.
                if (!isAirEvade && !CheckGround()) {
                    player.RigidBody.velocity = -player.currentNormal * currentFall +
                        direction * backFlip_Speed * player.speedFactor * backFlipCurve.Evaluate(currentTimeInOperation / length) -
                        Vector3.Project(direction * backFlip_Speed * player.speedFactor * backFlipCurve.Evaluate(currentTimeInOperation / length), player.currentNormal);
                    // E.g. with acceleration 40 and speedFactor 1, the fall reaches the 15 cap
                    // after 0.375 seconds.
                    currentFall += fallAcceleration * Time.deltaTime * player.speedFactor;

                    if (currentFall > fallSpeed) {
                        currentFall = fallSpeed;
                    }
                }
                else {
                    // On the ground, or during any air evade, no fall is added and the dash stays
                    // perpendicular to currentNormal.
                    currentFall = 0;

                    player.RigidBody.velocity = direction * backFlip_Speed * player.speedFactor * backFlipCurve.Evaluate(currentTimeInOperation / length) -
                        Vector3.Project(direction * backFlip_Speed * player.speedFactor * backFlipCurve.Evaluate(currentTimeInOperation / length), player.currentNormal);
                }
            }

            else {
                // Same transitions as the backflip, but from two thirds of the length instead of
                // half.
                if (currentTimeInOperation > length * 2 / 3) {
                    if (!CheckGround() && !isAirEvade) {
                        player.SetFall();
                    }
                    else if (currentTimeInOperation > length) {
                        if (!isAirEvade) {
                            player.SetWalk();
                        }
                        else {
                            player.SetFall();
                        }
                    }
                }

                player.RigidBody.velocity = Vector3.zero;

                if (!isAirEvade && !CheckGround()) {
                    player.RigidBody.velocity = -player.currentNormal * currentFall +
                        direction * evade_Speed * player.speedFactor * evadeCurve.Evaluate(currentTimeInOperation / length) -
                        Vector3.Project(direction * evade_Speed * player.speedFactor * evadeCurve.Evaluate(currentTimeInOperation / length), player.currentNormal);
                    currentFall += fallAcceleration * Time.deltaTime * player.speedFactor;

                    if (currentFall > fallSpeed) {
                        currentFall = fallSpeed;
                    }
                }
                else {
                    currentFall = 0;

                    player.RigidBody.velocity = direction * evade_Speed * player.speedFactor * evadeCurve.Evaluate(currentTimeInOperation / length) -
                        Vector3.Project(direction * evade_Speed * player.speedFactor * evadeCurve.Evaluate(currentTimeInOperation / length), player.currentNormal);
                }
            }
        }
	}

    /// <summary>
    /// Any contact within maxSlope resets upDir and currentNormal to gravityVector.
    /// </summary>
    public override void GroundCollisionStay(Collision collision) {
        foreach (ContactPoint contact in collision.contacts) {
            if (Vector3.Angle(contact.normal, player.gravityVector) <= maxSlope) {
                upDir = player.gravityVector;
                player.currentNormal = upDir;
            }
        }
    }

    /// <summary>
    /// Restarts the matching clip only when it is not already playing, and recomputes its speed so
    /// the current speedFactor is used; the crossfade time shrinks as speedFactor grows.
    /// </summary>
    public override void UpdateAnimation() {
        if (!backFlip) {
            if (!player.model.GetComponent<Animation>().IsPlaying(animations[0].name)) {
                animationsSpeeds[0] = animationLoops * animations[0].length / evade_Length;
                player.model_animation[animations[0].name].speed = animationsSpeeds[0] * player.speedFactor;

                player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1f / player.speedFactor));
            }
        }
        else {
            if (!player.model.GetComponent<Animation>().IsPlaying(animations[1].name)) {
                animationsSpeeds[1] = animationLoops * animations[1].length / backFlip_Length;
                player.model_animation[animations[1].name].speed = animationsSpeeds[1] * player.speedFactor;

                player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1f / player.speedFactor));
            }
        }
    }

    /// <summary>
    /// Mass is set to 1 here, as it was on entry, and all motion stops on exit.
    /// </summary>
    public override void EndBehaviour() {
        player.RigidBody.mass = 1f;
        player.RigidBody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Ground evades are always allowed; air evades are allowed only while canAirEvade is set,
    /// which walking or running restores.
    /// </summary>
    public override bool CheckSet() {
        if (isAirEvade && GetComponent<Telly_Controller>().canAirEvade)
            return true;

        else if (isAirEvade)
            return false;

        return true;
    }

}
