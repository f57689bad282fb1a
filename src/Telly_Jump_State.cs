/*
 * Runs a jump whose height depends on how long the jump button is held. Each update replaces the
 * velocity with steering from axis input, then adds a push along gravityVector of (1 - jumpCurve
 * at normalized time) × jumpSpeedMagnitude. Releasing the button moves the elapsed time forward to
 * the cut point on the curve. Ground contacts after the first frame hand over to fall recovery,
 * walk or fall. The landing sound is chosen by the last ground tag.
 */
using UnityEngine;


public class Telly_Jump_State : CharacterState
{
    #region Attributes

    #region Exposed Attributes

    [Header("Required Things To Set")]

    //Jump Animation Curve
    public AnimationCurve jumpCurve;

    #endregion

    #region SFX

    [Header("SFX")]
    public AudioClip[] hitGroundGrass;
    public AudioClip[] hitGroundWater;
    public AudioClip[] hitGroundConcrete;

    #endregion
    #region Exposed Attributes

    [Header("Control Values")]

    //Air Move Speed
    public float airMoveSpeed = 10;

    //Velocity for jump up
    public float jumpSpeedMagnitude = 15;

    //When to cut of jump button
    public float jumpCutNormalized = 0.8f;

    #endregion

    #region Hidden Attributes

    #endregion

    #endregion

    #region Unity Scripting Functions

    #endregion

    #region Class Implementations

    public override void SetBehaviour() {

        upDir = player.gravityVector;

        player.currentNormal = player.gravityVector;

        // The Inspector value of jumpSpeedMagnitude is overwritten from Telly_Controller each time
        // the state starts.
        jumpSpeedMagnitude = GetComponent<Telly_Controller>().GetJumpLengths();

    }

    public override void UpdateBehaviour() {

        if(activeState)
        {

            // The velocity is assigned rather than added to, so horizontal speed does not carry
            // over from before the jump.
            Vector3 axisInput = GameInput.GetAxisInput(player.gravityVector) * airMoveSpeed * player.speedFactor;

            if(axisInput.magnitude > 0.05f)
            {
                moveDir = axisInput;

                player.RigidBody.velocity = moveDir;
            }else
            {
                // With no input, OrthoNormalize keeps moveDir unit length and perpendicular to
                // upDir for later states.
                player.RigidBody.velocity = Vector3.zero;

                Vector3.OrthoNormalize(ref upDir, ref moveDir);
            }

            player.gravityVector.Normalize();

            // With duration 1 and cut 0.8, releasing at 0.3 sets the time to 0.8. Because the test
            // uses <, the time is only ever moved forward.
            if(!GameInput.IsPressed(InputButton.Jump) && currentTimeInOperation < (float)duration * jumpCutNormalized)
            {
                currentTimeInOperation = (float)duration * jumpCutNormalized;
            }

            float normalized = currentTimeInOperation / (float)duration;

          

            // For example, a curve value of 0.25 with magnitude 15 gives 11.25, which is then
            // scaled by speedFactor along gravityVector.
            float controlledVelocity = (1 - jumpCurve.Evaluate(normalized)) * jumpSpeedMagnitude;

            player.RigidBody.velocity += player.gravityVector * controlledVelocity * player.speedFactor;
            
        }
    }

    public override void GroundCollision(Collision collision)
    {
 
        // Contacts during the first frame are ignored, so the ground being left does not end the
        // jump at once.
        if (currentTimeInOperation > Time.deltaTime) 
        {

            foreach (ContactPoint contact in collision.contacts) {

                Vector3 groundNormal = GetGroundNormal(contact.point, transform.position + transform.up / 2);

                if (CheckGround())
                {

                    upDir = player.gravityVector;
                    player.currentNormal = player.gravityVector;

                    // A hit whose speed along gravityVector exceeds fallRecoverySpeedLimit leads
                    // to fall recovery; a softer one goes to walk.
                    if (Vector3.Project(collision.relativeVelocity, player.gravityVector).magnitude > fallRecoverySpeedLimit)
                    {
                        player.SetFallRecovery();
                    }
                    else
                    {
                        player.SetWalk();
                    }

                }else if(Vector3.Angle(groundNormal, player.gravityVector) > 100)
                {
                    // When the ground check fails, a surface whose normal is more than 100 degrees
                    // from gravityVector sends the character into fall.
                    upDir = player.gravityVector;
                    player.currentNormal = player.gravityVector;

                    player.SetFall();
                }
            }


        }
    }

    public override void GroundCollisionStay(Collision collision)
    {
        
    }

    public override void PlayStartSound()
    {
        // The hasPlayedStart guard lets only one clip play per start. Null arrays and unknown tags
        // fall through to the base sound.
        if (!hasPlayedStart && hitGroundGrass != null && player.lastGroundTouched == "Ground_Grass")
        {

            hasPlayedStart = true;
            PlaySound(player.audioSource, hitGroundGrass, StartAudio);
        }
        else if (!hasPlayedStart && hitGroundWater != null && player.lastGroundTouched == "Ground_Water")
        {
            hasPlayedStart = true;
            PlaySound(player.audioSource, hitGroundWater, StartAudio);
        }

        else if (!hasPlayedStart && hitGroundConcrete != null && player.lastGroundTouched == "Ground_Concrete")
        {


            hasPlayedStart = true;
            PlaySound(player.audioSource, hitGroundConcrete, StartAudio);
        }
        else
        {
            base.PlayStartSound();

        }
    }


    #endregion
}
