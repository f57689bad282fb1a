/*
 * Keeps the character on a wall until it lands, falls off or leaves every wall it touched. On
 * entry it blocks further hangs, stops the body and reads duration from
 * SpidyBoots_Controller.stickLength. Each frame it restores the double jump, tilts upDir along the
 * wall and presses the body lightly into it. The collision callbacks fill and empty a set of
 * touched wall objects.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character is hanging in a wall, logic part
/// </summary>
public class SpidyBoots_Hanging_State : CharacterState {
    /// <summary>
    /// HashSet to store as many collisions collider the character is on since he can be on more than one collider at same time
    /// </summary>
    HashSet<GameObject> onCollision = new HashSet<GameObject>();
    public override void SetBehaviour()
    {
        // Clearing canHang makes the fall state's hang check fail until the flag is set again.
        SpidyBoots_Controller.canHang = false;
        upDir = CharacterState.player.gravityVector;
        CharacterState.player.RigidBody.velocity = Vector3.zero;
        CharacterState.player.model.transform.position = new Vector3(0, 0, -CharacterState.player.CapCollider.radius);

        //editing timer based on parts level
        duration = GetComponent<SpidyBoots_Controller>().stickLength;

        //particle effects based on parts
        particles[0].transform.rotation = Quaternion.LookRotation(CharacterState.player.currentNormal, transform.up);
    }

    void LateUpdate()
    {

        // Runs every frame while the component is enabled, whether or not this state is active,
        // and holds the model one capsule radius back along local z.
        CharacterState.player.model.transform.localPosition = new Vector3(0, 0, -CharacterState.player.GetComponent<CapsuleCollider>().radius);
    }

    public override void EndBehaviour()
    {
        CharacterState.player.model.transform.position = new Vector3(0, 0, 0);
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {
            Telly_Controller controller = CharacterState.player.part_character.GetComponent<Telly_Controller>();
            if (controller)
            {
                // Re-arms the double jump of a Telly_Controller part on every frame spent on the
                // wall; parts without one are skipped.
                controller.canDoubleJump = true;
            }

            // Above 10 degrees between gravityVector and the wall normal, upDir becomes
            // gravityVector minus its normal component, the up direction along the wall face. For
            // a plain vertical wall this equals gravityVector itself.
            if (Vector3.Angle(CharacterState.player.gravityVector, CharacterState.player.currentNormal) > 10f)
            {
                upDir = CharacterState.player.gravityVector - Vector3.Project(CharacterState.player.gravityVector, CharacterState.player.currentNormal);
            }

            upDir.Normalize();
            
            // A small push against the normal, 0.1 * speedFactor, keeps the body moving toward the
            // wall instead of drifting off.
            CharacterState.player.RigidBody.velocity = -CharacterState.player.currentNormal * .1f * CharacterState.player.speedFactor;

            // The 0.2 s grace lets the first collision callbacks fill onCollision before an empty
            // set counts as having left every wall.
            if (onCollision.Count == 0 && currentTimeInOperation > .2f)
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = CharacterState.player.gravityVector;
                CharacterState.player.SetFall();
            }
        }
    }

    public override void GroundCollision(Collision collision)
    {
        foreach (ContactPoint contactPoint in collision.contacts)
        {
            Vector3 newNormal = GetGroundNormal(contactPoint.point, transform.position + upDir / 2);

            // Wall-like contacts update the normal and set moveDir to the normalized part of the
            // wall normal across the gravity axis, pointing out of the wall. Each object is
            // recorded once, even with several contacts.
            if (Vector3.Angle(newNormal, CharacterState.player.gravityVector) > 55f && Vector3.Angle(newNormal, CharacterState.player.gravityVector) < 135f)
            {
                CharacterState.player.currentNormal = newNormal;
                upDir = CharacterState.player.gravityVector;
                moveDir = newNormal - Vector3.Project(newNormal, CharacterState.player.gravityVector);
                moveDir.Normalize();


                if (!onCollision.Contains(collision.gameObject))
                {
                    onCollision.Add(collision.gameObject);
                }
            }
            else if (Vector3.Angle(newNormal, CharacterState.player.gravityVector) <= CharacterState.maxSlope && currentTimeInOperation>.2)
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = newNormal;
                if (Vector3.Project(collision.relativeVelocity, CharacterState.player.gravityVector).magnitude> CharacterState.fallRecoverySpeedLimit)
                    CharacterState.player.SetFallRecovery();
                else
                    CharacterState.player.SetWalk();
            }
            else
            {
                CharacterState.player.SetFall();
            }
        }
    }

    /// <summary>
    /// Same three-way test as GroundCollision on every frame of contact, sampled from transform.up
    /// instead of upDir.
    /// </summary>
    public override void GroundCollisionStay(Collision collision)
    {
        foreach (ContactPoint contactPoint in collision.contacts)
        {
            Vector3 newNormal = GetGroundNormal(contactPoint.point, transform.position + transform.up / 2);

            if (Vector3.Angle(newNormal, CharacterState.player.gravityVector) > 55f && Vector3.Angle(newNormal, CharacterState.player.gravityVector) < 135f)
            {
                CharacterState.player.currentNormal = newNormal;
                upDir = CharacterState.player.gravityVector;
                moveDir = newNormal - Vector3.Project(newNormal, CharacterState.player.gravityVector);
                moveDir.Normalize();

                if (!onCollision.Contains(collision.gameObject))
                {
                    onCollision.Add(collision.gameObject);
                }
            }
            else if (Vector3.Angle(newNormal, CharacterState.player.gravityVector) <= CharacterState.maxSlope && currentTimeInOperation>.2)
            {
                upDir = CharacterState.player.gravityVector;
                CharacterState.player.currentNormal = newNormal;
                if (Vector3.Project(collision.relativeVelocity, CharacterState.player.gravityVector).magnitude > CharacterState.fallRecoverySpeedLimit)
                    CharacterState.player.SetFallRecovery();
                else
                    CharacterState.player.SetWalk();

            }
            else
            {
                CharacterState.player.SetFall();
            }
        }
    }

    /// <summary>
    /// Removing the last object empties onCollision, and UpdateBehaviour then falls once 0.2 s have
    /// passed.
    /// </summary>
    public override void GroundCollisionExit(Collision collision)
    {
        if (onCollision.Contains(collision.gameObject))
        {
            onCollision.Remove(collision.gameObject);
        }
    }
}
