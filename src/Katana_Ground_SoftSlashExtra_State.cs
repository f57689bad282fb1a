/*
 * Runs a grounded katana slash that steers the character toward the best enemy inside a forward
 * cone and slides it along the ground during one slice of the state's duration. SetBehaviour adds
 * the Katana_Controller damage and speed bonuses to the player, and EndBehaviour removes the same
 * stored amounts, so the two must run as a pair. While the state is active, UpdateBehaviour runs
 * each frame: it chooses a direction, applies movement, and spawns one weapon trail whose emission
 * it later stops. SetEndState then returns the player to walking.
 */
using UnityEngine;

public class Katana_Ground_SoftSlashExtra_State : CharacterState
{

    public float slashMoveSpeed;
	public GameObject trail;

    private GameObject currentTrail;
    private Enemy_CharacterController target;
    /// <summary>
    /// Speed multiplier and damage bonus captured in SetBehaviour, so EndBehaviour divides and
    /// subtracts exactly what was applied.
    /// </summary>
    private float sp;
    private int dm;
    /// <summary>
    /// Set once the trail exists, so a trail that is destroyed mid-state is not spawned again
    /// before the next SetBehaviour.
    /// </summary>
    private bool hasSpawnedTrail;
	
	
	/// <summary>
	/// Lock-on search radius, cone half-angle in degrees, and turn rate in radians per second,
	/// which is later scaled by speedFactor.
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

            if (!CheckGround() && currentTimeInOperation > (float)duration / 2.0f)
            {
            }

            // Velocity is zeroed every frame, so the later += acts as a direct assignment instead
            // of accumulating.
            player.RigidBody.velocity = Vector3.zero;

            Vector3 inputAxis = GameInput.GetAxisInput(player.currentNormal);

            // target still holds last frame's lock here, so stick input only replaces moveDir when
            // no enemy was found on the previous frame.
            if (inputAxis.magnitude > GameInput.comboDeadZone && target == null)
            {
                moveDir = inputAxis;
                moveDir.Normalize();
            }

            // Keeps the enemy whose direction makes the smallest angle with moveDir, strictly
            // under targetAngle; colliders without an Enemy_CharacterController are skipped.
            Collider[] colliders = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);

            target = null;
            float candidateAngle = targetAngle;

            foreach (Collider coll in colliders)
            {

                float angle = Vector3.Angle(coll.transform.position - this.transform.position, moveDir);

                if (angle < candidateAngle && coll.gameObject.GetComponent<Enemy_CharacterController>())
                {
                    candidateAngle = angle;
                    target = coll.gameObject.GetComponent<Enemy_CharacterController>();
                }
            }

            if (target != null)
            {
                // Turns by at most maximumRotation * deltaTime * speedFactor radians; at 60 fps
                // with speedFactor 1 that is 3 / 60 = 0.05 rad per frame.
                moveDir = Vector3.RotateTowards(moveDir, target.transform.position - this.transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1.0f);
            }

            // Removes the part along the surface normal so the slide stays on the ground plane; a
            // moveDir parallel to the normal collapses to zero here.
            moveDir -= Vector3.Project(moveDir, player.currentNormal);
            moveDir.Normalize();

            // Movement only happens between half and three quarters of the duration; with duration
            // 1.0 the character slides from 0.5 to 0.75.
            if (currentTimeInOperation < 2.0f * (float)duration / 4.0f || currentTimeInOperation > 3.0f * (float)duration / 4.0f)
            {
                player.RigidBody.velocity = Vector3.zero;
            }
            else player.RigidBody.velocity += moveDir * slashMoveSpeed * player.speedFactor;

            // The copy takes the template's parent, position and rotation, so it appears exactly
            // where the template trail sits.
            if (currentTimeInOperation > (float)duration / 10.0f && !currentTrail && !hasSpawnedTrail)
            {
                hasSpawnedTrail = true;
                currentTrail = (GameObject)Instantiate(trail);
                currentTrail.transform.parent = trail.transform.parent;
                currentTrail.transform.position = trail.transform.position;
                currentTrail.transform.rotation = trail.transform.rotation;
                currentTrail.GetComponent<WeaponTrail>().StartTrail();

            }
            else if (currentTimeInOperation > 4.0f * (float)duration / 5.0f && currentTrail)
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
        // Emission is also stopped here in case the state ends before the in-update cutoff.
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
