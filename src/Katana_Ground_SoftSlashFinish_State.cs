/*
 * Runs the finishing grounded katana slash. It uses the same lock-on, steering and bonus pairing
 * as the other soft slash states, but with a shorter and earlier movement window and trail.
 * SetBehaviour applies the Katana_Controller damage and speed bonuses, and EndBehaviour reverts
 * the stored amounts. While the state is active, UpdateBehaviour runs each frame: it picks a
 * direction, slides the character, and manages a single trail. When the state finishes, the player
 * returns to walking.
 */
using UnityEngine;

public class Katana_Ground_SoftSlashFinish_State : CharacterState
{

    public float slashMoveSpeed = 3.0f;
    public GameObject trail;
    private GameObject currentTrail;
    private Enemy_CharacterController target;
    private float sp;
    /// <summary>
    /// Stored so EndBehaviour undoes exactly the damage bonus and speed multiplier applied at the
    /// start.
    /// </summary>
    private int dm;
    /// <summary>
    /// Prevents a second trail in the same run even if the first one has already been destroyed.
    /// </summary>
    private bool hasSpawnedTrail;


    /// <summary>
    /// Lock-on radius of 3 units and a 45 degree half-cone; the turn rate is in radians per second.
    /// </summary>
    private float targetDistance = 3.0f;
    private float targetAngle = 45.0f;
    private float maximumRotation = 3.0f;

    public override bool CheckSet()
    {
        return CheckGround();
    }

    public override void SetBehaviour()
    {
        target = null;
        dm = GetComponent<Katana_Controller>().GetDamageBoost();
        player.damageBoost += dm;
        sp = GetComponent<Katana_Controller>().GetSpeedFactor();
        player.speedFactor *= sp;
        hasSpawnedTrail = false;
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {

            // Zeroed each frame so that the movement line below sets the velocity rather than
            // adding to the last frame's.
            player.RigidBody.velocity = Vector3.zero;

            Vector3 inputAxis = GameInput.GetAxisInput(player.currentNormal);

            // target is still last frame's lock at this point, so input steers only when nothing
            // was locked.
            if (inputAxis.magnitude > GameInput.comboDeadZone && target == null)
            {
                moveDir = inputAxis;
                moveDir.Normalize();
            }

            Collider[] colliders = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);

            target = null;
            float candidateAngle = targetAngle;

            foreach (Collider coll in colliders)
            {

                float angle = Vector3.Angle(coll.transform.position - this.transform.position, moveDir);

                // Picks the enemy with the smallest angle to moveDir below 45 degrees; ties keep
                // the first one found.
                if (angle < candidateAngle && coll.gameObject.GetComponent<Enemy_CharacterController>())
                {
                    candidateAngle = angle;
                    target = coll.gameObject.GetComponent<Enemy_CharacterController>();
                }
            }

            if (target != null)
            {
                // At 60 fps and speedFactor 1 the direction turns at most 0.05 radians toward the
                // target per frame.
                moveDir = Vector3.RotateTowards(moveDir, target.transform.position - this.transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1.0f);
            }

            // Keeps the slide tangent to the surface by removing the component along
            // currentNormal.
            moveDir -= Vector3.Project(moveDir, player.currentNormal);
            moveDir.Normalize();

            // The slide runs only from one eighth to 0.35 of the duration; with duration 1.0 that
            // is from 0.125 to 0.35.
            if (currentTimeInOperation < (float)duration / 8.0f || currentTimeInOperation > 0.70f * (float)duration / 2.0f)
            {
                player.RigidBody.velocity = Vector3.zero;
            }
            else player.RigidBody.velocity += moveDir * slashMoveSpeed * player.speedFactor;

            if (!CheckGround() && currentTimeInOperation > (float)duration / 2.0f)
            {
            }

            // The trail appears at one eighth of the duration, copied onto the template's parent,
            // position and rotation.
            if (currentTimeInOperation > (float)duration / 8.0f && !currentTrail && !hasSpawnedTrail)
            {
                hasSpawnedTrail = true;
                currentTrail = (GameObject)Instantiate(trail);
                currentTrail.transform.parent = trail.transform.parent;
                currentTrail.transform.position = trail.transform.position;
                currentTrail.transform.rotation = trail.transform.rotation;
                currentTrail.GetComponent<WeaponTrail>().StartTrail();

            }
            else if (currentTimeInOperation > (float)duration / 2.0f && currentTrail)
            {
                currentTrail.GetComponent<WeaponTrail>().emit = false;
            }
        }
    }


    public override void UpdateAnimation()
    {

    }

    public override void GroundCollision(Collision collision)
    {

    }

    public override void GroundCollisionStay(Collision collision)
    {

    }

    public override void EndBehaviour()
    {
        // Ending early still stops the trail, and the bonuses from SetBehaviour are reverted.
        if (currentTrail)
        {
            currentTrail.GetComponent<WeaponTrail>().emit = false;
        }

        player.damageBoost -= dm;
        player.speedFactor /= sp;
    }

    public override void SetEndState()
    {

        player.SetWalk();

    }
}
