/*
 * Plays a knock-down. The character is thrown up and back, then falls until grounded. SetBehaviour
 * seeds currentFall negative, so the velocity starts along gravityVector. Each update adds
 * fallAcceleration to currentFall up to fallSpeed and shrinks the push-back by drag. Ground
 * collisions set inGround, which holds currentFall at zero and starts the landing clip.
 * UpdateAnimation chooses the hit, fall or landing clip from the sign of velocity along
 * gravityVector and from inGround.
 */
using UnityEngine;

public class Telly_KnockDown_State : CharacterState
{
    #region Attributes

    #region Exposed Attributes

    //Push Back Speed
    public float pushBackSpeed = 2.0f;
    public float pushBackDrag = 10.0f;

    //Velocity for jump up
    public float upwardsSpeed = 5.0f;

    //Animation Timings
    public float hitAnimLength = 1.0f;
    public float fallAnimLength = 2.0f;
    public float hitGroundAnimLength = 2.0f;

    //Hit ground particles
    public Transform hitGroundParticles;


    //vertical falling
    public float fallSpeed = 45;
    public float fallAcceleration = 35;


    #endregion

    #region Hidden Attributes

    float currentFall;
    float currentPushback;
    bool inGround;

    #endregion

    #endregion

    #region Unity Scripting Functions

    #endregion

    #region Class Implementations

    public override void SetBehaviour()
    {
        currentPushback = pushBackSpeed;

        player.currentNormal = player.gravityVector;

        // moveDir is flattened onto the ground plane and made unit length. The push-back acts
        // opposite it.
        moveDir -= Vector3.Project(moveDir, player.currentNormal);
        moveDir.Normalize();

        // With upwardsSpeed 5 and fallAcceleration 35, the rise stops after about 0.14 s at
        // speedFactor 1. The fall then reaches the 45 cap about 1.3 s later.
        currentFall = -upwardsSpeed;

        inGround = false;
    }

    public override void UpdateBehaviour()
    {

        if (activeState)
        {
            player.currentNormal = player.gravityVector;

            //Update Falling Speed
            if (!inGround)
            {
                currentFall += fallAcceleration * Time.deltaTime * player.speedFactor;

                if (currentFall > fallSpeed)
                {
                    currentFall = fallSpeed;
                }
            }else
            {
                // If the ground is lost, falling resumes; while grounded, vertical speed is pinned
                // at zero.
                if (!CheckGround())
                {
                    inGround = false;
                }else
                {
                    currentFall = 0;
                }
            }

            //Update Pushback Speed
            currentPushback -= currentPushback * pushBackDrag * Time.deltaTime * player.speedFactor;

            // Each frame removes currentPushback × drag × dt × speedFactor. With drag 10 and dt
            // 0.02 that is 20% per frame. If drag × dt ever exceeds 1, this clamp stops the value
            // going negative.
            if(currentPushback < 0)
            {
                currentPushback = 0;
            }

            // Velocity is rebuilt each frame from push-back opposite moveDir and the fall term
            // against gravityVector.
            player.RigidBody.velocity = -moveDir * currentPushback * player.speedFactor - player.gravityVector * currentFall * player.speedFactor;

        }

    }

    public override void UpdateAnimation()
    {
        if (activeState)
        {
            if (!inGround)
            {

            // Velocity along gravityVector means still rising, so the hit clip plays; otherwise
            // the falling clip plays.
            if (Vector3.Dot(player.RigidBody.velocity, player.gravityVector) > 0)
                {

                    if (!player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
                    {

                        // This speed plays the clip animationLoops times in hitAnimLength seconds.
                        // For example, a 0.5 s clip with one loop over 1 s plays at 0.5.
                        animationsSpeeds[1] = animationLoops * animations[1].length / hitAnimLength;

                        player.model_animation[animations[1].name].speed = animationsSpeeds[1] * player.speedFactor;

                        player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / player.speedFactor));
                    }

                }
                else
                {

                    if (!player.model.GetComponent<Animation>().IsPlaying(animations[0].name))
                    {

                        animationsSpeeds[0] = animationLoops * animations[0].length / fallAnimLength;

                        player.model_animation[animations[0].name].speed = animationsSpeeds[0] * player.speedFactor;

                        player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1 / player.speedFactor));
                    }

                }
            }else
            {
                if (!player.model.GetComponent<Animation>().IsPlaying(animations[2].name))
                {

                    animationsSpeeds[2] = animationLoops * animations[2].length / hitGroundAnimLength;

                    player.model_animation[animations[2].name].speed = animationsSpeeds[2] * player.speedFactor;

                    // The landing crossfade takes a third of hitGroundAnimLength instead of
                    // crossFadeSpeed.
                    player.model.GetComponent<Animation>().CrossFade(animations[2].name, hitGroundAnimLength/3 * (1 / player.speedFactor));
                }
            }
        }
    }



    public override void GroundCollision(Collision collision)
    {

        // CheckGround does not use the contact, so every contact gets the same result. A grounded
        // hit restarts the particles once per contact.
        foreach (ContactPoint contact in collision.contacts)
        {
            if (CheckGround())
            {
                inGround = true;

                hitGroundParticles.GetComponent<ParticleSystem>().Simulate(0.0005f, true);
                hitGroundParticles.GetComponent<ParticleSystem>().Play();
            }
        }
    }

    public override void GroundCollisionStay(Collision collision)
    {
        // A staying contact counts as landing only while descending (currentFall > 0).
        if(currentFall > 0)
        {
            if (CheckGround())
            {
                inGround = true;
            }
        }
    }

    public override void EndBehaviour()
    {
        // Stops the landing particles so they do not outlast the state.
        hitGroundParticles.GetComponent<ParticleSystem>().Stop();
    }
    #endregion
}
