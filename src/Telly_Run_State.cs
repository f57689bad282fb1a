/*
 * Runs with a heading that turns toward the input at a limited rate instead of snapping to it.
 * Each update checks for ground, turns `direction` toward the flattened input and sets the
 * velocity along it with a small push into the surface. It then deflects that velocity off steep
 * surfaces just ahead. Losing ground for more than 0.1 s switches to fall. Releasing the run input
 * or losing control switches to walk. Mass is raised to 10 for the state and set back to 1 on
 * exit.
 */
using UnityEngine;

public class Telly_Run_State : CharacterState
{
    #region Attributes

    #region Exposed Attributes
    public float characterMoveSpeed = 20f;
    public float characterTurnSpeed = 20f;

    private float downwardsSpeed = 1f;

    #endregion

    #region Hidden Attributes

    float fallTime;
    float fallIntime = 0.1f;

    public Vector3 direction;
    #endregion

    #endregion

    #region Unity Scripting Functions

    #endregion

    #region Class Implementations

    public override void SetBehaviour()
    {
        direction = moveDir;
        direction.Normalize();

        // EndBehaviour sets mass back to 1.0.
        player.RigidBody.mass = 10.0f;
    }

    public override void UpdateBehaviour()
    {
        if(activeState)
        {
            #region check grounded
            if (!CheckGround())
            {

                // Ungrounded time builds up scaled by speedFactor and resets to zero on any
                // grounded frame.
                fallTime += Time.deltaTime * player.speedFactor;

                if(fallTime > fallIntime)
                {
                    player.SetFall();
                }
            }else
            {
                fallTime = 0;
            }
            #endregion

            Vector3 axisInput = GameInput.GetAxisInput(player.gravityVector);

            // After flattening onto the ground plane and normalizing, the input is either unit
            // length or zero, so the threshold below acts as an on/off test.
            axisInput -= Vector3.Project(axisInput, player.currentNormal);
            axisInput.Normalize();

            //if not dir no turning
            if(axisInput.magnitude > moveThreshold)
            {

                // The angle is divided by 90, so 45° gives 0.5. With dt 0.02 and turn speed 20
                // that becomes a 0.2° turn this frame.
                float dot = Vector3.Angle(direction, axisInput) / 90;

                if(dot > 2)
                {
                    dot -= 4;
                }

                dot = Time.deltaTime * characterTurnSpeed * dot * player.speedFactor;

                // The sign of this dot picks the rotation direction about currentNormal. An exact
                // zero turns the -1 way.
                float side = Vector3.Dot(direction, Vector3.Cross(axisInput, player.currentNormal));
                if (side > 0)
                {
                    side = 1;
                }else
                {
                    side = -1;
                }

                Quaternion turn = Quaternion.AngleAxis(side * dot , player.currentNormal);

                direction = turn * direction;
            }

            // Re-flattening keeps the heading tangent as currentNormal changes.
            direction -= Vector3.Project(direction, player.currentNormal);
            direction.Normalize();
        
            moveDir = direction;

            // The downward push of 1 along currentNormal is not scaled by speedFactor.
            player.RigidBody.velocity = moveDir * characterMoveSpeed * player.speedFactor - player.currentNormal * downwardsSpeed;
            
            #region Check Immediate Collisions
            // Probes from one frame of travel ahead, raised by the radius plus 0.1, back to one
            // frame behind. A zero result is treated as no hit.
            Vector3 collisionChek = CheckCollision(player.transform.position + player.RigidBody.velocity * Time.deltaTime * player.speedFactor + (player.CapCollider.radius + 0.1f) * player.currentNormal,
                                                    player.transform.position - player.RigidBody.velocity * Time.deltaTime * player.speedFactor + player.GetComponent<CapsuleCollider>().radius * player.currentNormal);

            if(collisionChek != Vector3.zero)
            {
                Vector3 normal = GetGroundNormal( collisionChek );

                // Only surfaces steeper than maxSlope deflect the run. Their normal is flattened
                // onto the ground plane first.
                if(normal != Vector3.zero && Vector3.Angle(normal, player.gravityVector) >= maxSlope)
                {
                    normal -= Vector3.Project(normal, player.currentNormal);

                    Vector3 dif = collisionChek - player.transform.position;

                    // A hit nearer than the velocity magnitude strips the velocity part along the
                    // normal. A farther one subtracts it twice, reflecting the velocity.
                    if(dif.magnitude < player.RigidBody.velocity.magnitude)
                    {
                        player.RigidBody.velocity = player.RigidBody.velocity - Vector3.Project(player.RigidBody.velocity, normal);
                    }else
                    {
                        player.RigidBody.velocity = player.RigidBody.velocity - Vector3.Project(player.RigidBody.velocity, normal) * 2;
                    }
                    
                }

            }
            #endregion

            // Reads as: no control, OR (special run key allowed AND Run not pressed) OR (not
            // allowed AND the WeaponLeft/WeaponRight check fails).
            if (!Game_Controller.isInControl || (GameInput.allowSpecialRunKey && !GameInput.IsPressed(InputButton.Run) || !GameInput.allowSpecialRunKey && !GameInput.IsPressed(InputButton.WeaponLeft, InputButton.WeaponRight)))
            {
                player.SetWalk();
            }
        
        }
    }

    public override void GroundCollision(Collision collision)
    {

    }

    public override void GroundCollisionStay(Collision collision)
    {
        
    }

    public override void GroundCollisionExit(Collision collision)
    {
        if (!CheckGround())
        {
        }
    }

    public override void EndBehaviour()
    {
        // Stops every particle system listed for the state and restores mass.
        foreach(ParticleSystem ps in particles)
        {
            ps.Stop();
        }

        player.RigidBody.mass = 1.0f;
    }

    #endregion
}
