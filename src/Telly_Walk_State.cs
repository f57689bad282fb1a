/*
 * Walks with acceleration and drag. A ground-plane velocity, currentVelocity, is built up from
 * input, scaled down on sharp turns and capped at characterMoveSpeed × speedFactor. When there is
 * no input, it decays by drag. Each frame the rigidbody gets currentVelocity plus a push into the
 * ground. Being ungrounded for longer than fallIntime switches to fall. Ground contacts within
 * maxSlope set currentNormal from a probe. Animation and footsteps choose idle, walk or run clips
 * from the speed ratio.
 */
using UnityEngine;

public class Telly_Walk_State : CharacterState
{
    #region Attributes

    #region Exposed Attributes
    public float characterMoveSpeed = 10f;
    public float acceleration = 20f;
    public float runAnimation_Loops = 1f;
    public float drag = 20f;

    //When to switch to running animation walking animation
    public float runAnimationSpeedStart = 5;
    //When it doesn't get faster anymore
    public float runAnimationSpeedCutoff = 5;

    private float downwardsSpeed = 3f;

    #endregion

    #region Hidden Attributes
    bool moving;
    /// <summary>
    /// Because fallTime starts above fallIntime, an ungrounded first update switches to fall at
    /// once. Any grounded frame resets it.
    /// </summary>
    float fallTime = 0.1f;
    float fallIntime = 0.075f;

    Vector3 currentVelocity = Vector3.zero;

    float velMagnitude;

    public float idleLoops = 1f;

    #endregion

    #endregion

    #region Unity Scripting Functions

    #endregion
     
    #region Class Implementations

    public override void SetBehaviour()
    {
        player.RigidBody.velocity = Vector3.zero;
        player.currentNormal = player.gravityVector;

        // The velocity was just zeroed, so currentVelocity starts at zero and walking begins from
        // rest.
        currentVelocity = player.RigidBody.velocity - Vector3.Project(player.RigidBody.velocity, player.currentNormal);
    }

    public override void UpdateBehaviour()
    {

        if(activeState)
        {
            #region check Grounded
            if (!CheckGround())
            {
                fallTime += Time.deltaTime * player.speedFactor;

                if(fallTime > fallIntime)
                {
                    player.SetFall();
                    upDir = player.gravityVector;
                }
            }else
            {
                fallTime = 0;
            }
            #endregion

            upDir = player.gravityVector;

            currentVelocity -= Vector3.Project(currentVelocity, player.currentNormal);

            // This is a per-frame increment. Acceleration 20 at dt 0.02 gives 0.4 at full input,
            // so below 0.125 input the 0.05 test counts as no input.
            Vector3 axisInput = GameInput.GetAxisInput(player.gravityVector) * acceleration  * Time.deltaTime * player.speedFactor;

            //Slow The Characater down if there is no input 
            if (axisInput.magnitude < 0.05f)
            {
                moving = false;

                // This zero is overwritten when the velocity is assigned later in the update.
                player.RigidBody.velocity = Vector3.zero;

                moveDir -= Vector3.Project(moveDir, player.currentNormal);
                moveDir.Normalize();

                // Drag opposes currentVelocity with a step of drag × dt × speedFactor (20 × 0.02 =
                // 0.4). A step larger than the remaining speed stops the character rather than
                // reversing it.
                Vector3 drag_ = -currentVelocity;
                drag_.Normalize();
                
                drag_ = drag_ * drag * Time.deltaTime * player.speedFactor;


                if (drag_.magnitude > currentVelocity.magnitude)
                {
                    currentVelocity = Vector3.zero;

                }
                else
                {
                    currentVelocity += drag_;

                }

            }else
            {

                //Set Move Dir (Character Direction)
                moving = true;

                moveDir = axisInput - Vector3.Dot(axisInput, player.currentNormal) * player.currentNormal;
                moveDir.Normalize();

                // The kept fraction is 0.5 + 0.5 × |90 − angle| / 90. Moving straight on (0°)
                // keeps all of it, a 90° turn keeps half, and a full reversal (180°) keeps all of
                // it.
                currentVelocity = currentVelocity * (0.5f + 0.5f * Mathf.Abs((90-Vector3.Angle(moveDir, currentVelocity)) / 90)) + (moveDir * (axisInput.magnitude));

                // Speed is capped at characterMoveSpeed × speedFactor, for example 10 at
                // speedFactor 1.
                if(currentVelocity.magnitude > characterMoveSpeed * player.speedFactor)
                {
                    currentVelocity.Normalize();
                    currentVelocity = currentVelocity * characterMoveSpeed * player.speedFactor;
                }
            }


            // The push into the ground, 3 along currentNormal, is scaled by speedFactor.
            player.RigidBody.velocity = currentVelocity - downwardsSpeed * player.currentNormal * player.speedFactor;


            if(moveDir == Vector3.zero)
            {
                // Falls back to the facing direction so later states get a usable direction.
                moveDir = transform.forward;
            }
            
            Vector3 checkVelocity = player.RigidBody.velocity;
            // Uses the same probe as running, but without the extra 0.1 lift.
            Vector3 collisionChek = CheckCollision(player.transform.position + checkVelocity * Time.deltaTime * player.speedFactor + player.CapCollider.radius * player.currentNormal,
                                                    player.transform.position - checkVelocity * Time.deltaTime * player.speedFactor + player.GetComponent<CapsuleCollider>().radius * player.currentNormal);

            if (collisionChek != Vector3.zero)
            {
                Vector3 groundNormal = GetGroundNormal(collisionChek);

                if (groundNormal != Vector3.zero && Vector3.Angle(groundNormal, player.gravityVector) >= maxSlope)
                {
                    groundNormal -= Vector3.Project(groundNormal, player.currentNormal);

                    Vector3 dif = collisionChek - player.transform.position;



                    if (dif.magnitude < (checkVelocity).magnitude)
                    {

                    }
                }
            }

        }

    }

    public override void UpdateAnimation()
    {
        if (activeState)
        {

            // The downward push is included, so at a full speed of 10 the ratio is √(10² + 3²) /
            // 10 ≈ 1.04.
            float realSpeed = player.RigidBody.velocity.magnitude / (characterMoveSpeed);

            // The clip plays animationLoops times per duration, and a negative result is flipped
            // positive.
            float animLengt = animationLoops * animations[0].length / (float)duration;

            if(animLengt < 0)
            {

                animLengt *= -1;
            }
            player.model_animation[animations[0].name].speed = animLengt * realSpeed * player.speedFactor;
            player.model_animation[animations[2].name].speed = animLengt*(realSpeed/ (runAnimationSpeedCutoff - runAnimationSpeedStart)) * runAnimation_Loops * player.speedFactor;
            player.model_animation[animations[1].name].speed = player.speedFactor * idleLoops;

            animationsSpeeds[0] = animLengt * realSpeed * player.speedFactor;
            animationsSpeeds[2] = animLengt * (realSpeed / (runAnimationSpeedCutoff - runAnimationSpeedStart)) * runAnimation_Loops * player.speedFactor;
            animationsSpeeds[1] = player.speedFactor * idleLoops;


            if (moving)
            {

                bool fast;

                fast = false;
                // The run clip is chosen when the speed ratio exceeds runAnimationSpeedStart.
                if (realSpeed > runAnimationSpeedStart )
                {
                    fast = true;
                }


                if (!fast)
                {

                    if (!player.model.GetComponent<Animation>().IsPlaying(animations[0].name))
                    {
                        player.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1 / player.speedFactor));
                    }
                }else
                {
                    // Unlike the walk and idle clips, the run clip is crossfaded every frame
                    // without an IsPlaying check.
                    player.model.GetComponent<Animation>().CrossFade(animations[2].name, crossFadeSpeed * (1 / player.speedFactor));
                }

            }else
            {
                if (!player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
                {
                    player.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / player.speedFactor));
                }
            }
        }

    }

    public override void GroundCollision(Collision collision)
    {
        // The probe is taken once. Contact normals only decide whether currentNormal is replaced
        // by this probed value.
        Vector3 groundNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2);
        
        foreach (ContactPoint contact in collision.contacts)
        {

            

            if (Vector3.Angle(contact.normal, player.gravityVector) <= maxSlope)
            {

                upDir = player.gravityVector;
                player.currentNormal = groundNormal;
            }
        }
    }

    public override void GroundCollisionStay(Collision collision)
    {

        // Same as GroundCollision, so currentNormal follows the ground on every frame of contact.
        Vector3 groundNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2);

        foreach (ContactPoint contact in collision.contacts)
        {

            if (Vector3.Angle(contact.normal, player.gravityVector) <= maxSlope)
            {

                upDir = player.gravityVector;
                player.currentNormal = groundNormal;
            }
        }
    }

    public override void GroundCollisionExit(Collision collision)
    {

    }

    public override void PlaySteps()
    {
        if(moving)
        {
            // Footsteps follow the run clip (2) at a speed ratio of runAnimationSpeedStart or 2,
            // whichever is lower; otherwise they follow the walk clip (0). When not moving, the
            // previous choice stays.
            if(player.RigidBody.velocity.magnitude/characterMoveSpeed >= runAnimationSpeedStart || player.RigidBody.velocity.magnitude / characterMoveSpeed >= 2)
            {
                animationToCheck = 2;
            }
            else
            {

                animationToCheck = 0;
            }
        }

        base.PlaySteps();
    }

    public override bool CheckSet()
    {
        return CheckGround();
    }
    #endregion
}
