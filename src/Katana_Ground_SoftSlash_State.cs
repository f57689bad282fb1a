/*
 * Runs the opening grounded katana slash, which has a wider lock-on than the follow-up states: 5
 * units and a 90 degree half-cone. The damage and speed bonuses from Katana_Controller are applied
 * in SetBehaviour and reverted in EndBehaviour from stored values. Each active frame,
 * UpdateBehaviour steers toward the best enemy or along stick input, slides along the ground
 * during part of the duration, and spawns one trail and later stops its emission.
 */
using UnityEngine;

public class Katana_Ground_SoftSlash_State : CharacterState {

    public float slashMoveSpeed = 3.0f;
    public GameObject trail;
	
	private float targetDistance = 5.0f;
	/// <summary>
	/// A 90 degree half-angle means any enemy in front of the movement direction's perpendicular
	/// plane can be locked.
	/// </summary>
	private float targetAngle = 90.0f;
	
	private GameObject currentTrail;
	private float maximumRotation = 3.0f;
	private Enemy_CharacterController target;
    private float sp;
    /// <summary>
    /// Kept so EndBehaviour reverses exactly the bonus and multiplier applied in SetBehaviour.
    /// </summary>
    private int dm;
    private bool hasSpawnedTrail;

    public override bool CheckSet() {
        return CheckGround();
    }

    public override void SetBehaviour() {
        target = null;
        dm = GetComponent<Katana_Controller>().GetDamageBoost();
        player.damageBoost += dm;
        sp = GetComponent<Katana_Controller>().GetSpeedFactor();
        player.speedFactor *= sp;
        hasSpawnedTrail = false;
    }

    public override void UpdateBehaviour() {
        if (activeState) {

            if (!CheckGround() && currentTimeInOperation > (float)duration/2.0f) {
            }
            
            // Velocity starts at zero each frame, so the slide below effectively sets it.
            player.RigidBody.velocity = Vector3.zero;

            Vector3 inputAxis = GameInput.GetAxisInput(player.currentNormal);

            // Uses last frame's target: input only redirects the slash when no enemy was locked on
            // the previous frame.
            if (inputAxis.magnitude > GameInput.comboDeadZone && target == null) {
                moveDir = inputAxis;
                moveDir.Normalize();
            }

            Collider[] colliders = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);

            target = null;
            float candidateAngle = targetAngle;

            foreach (Collider coll in colliders) {

                // The smallest angle under targetAngle wins; objects without an
                // Enemy_CharacterController are ignored.
                float angle = Vector3.Angle(coll.transform.position - this.transform.position, moveDir);

                if (angle < candidateAngle && coll.gameObject.GetComponent<Enemy_CharacterController>()) {
                    candidateAngle = angle;
                    target = coll.gameObject.GetComponent<Enemy_CharacterController>();
                }
            }

            if (target != null) {
                // Limits the turn toward the target to maximumRotation * deltaTime * speedFactor
                // radians per frame.
                moveDir = Vector3.RotateTowards(moveDir, target.transform.position - this.transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1.0f);
            }

            // Flattens moveDir onto the plane perpendicular to the surface normal, then
            // renormalises it.
            moveDir -= Vector3.Project(moveDir, player.currentNormal);
            moveDir.Normalize();

            // The slide runs from one fifth to one half of the duration; for duration 1.0 that is
            // 0.2 to 0.5.
            if (currentTimeInOperation < (float)duration / 5.0f || currentTimeInOperation > (float)duration / 2.0f) {
                player.RigidBody.velocity = Vector3.zero;
            }
            else player.RigidBody.velocity += moveDir * slashMoveSpeed * player.speedFactor;

            // The trail spawns once after a quarter of the duration and is placed like the
            // template trail.
            if (currentTimeInOperation > (float)duration / 4.0f && !currentTrail && !hasSpawnedTrail) {
                hasSpawnedTrail = true;
                currentTrail = (GameObject)Instantiate(trail);
                currentTrail.transform.parent = trail.transform.parent;
                currentTrail.transform.position = trail.transform.position;
                currentTrail.transform.rotation = trail.transform.rotation;
                currentTrail.GetComponent<WeaponTrail>().StartTrail();

            }
            else if (currentTimeInOperation > (float)duration / 2.0f && currentTrail) {
                currentTrail.GetComponent<WeaponTrail>().emit = false;
            }
        }
    }


    public override void UpdateAnimation() {

    }

    public override void GroundCollision(Collision collision) {

    }

    public override void GroundCollisionStay(Collision collision) {

    }

    public override void EndBehaviour() {
        // Stops the trail if the state ends before the cutoff, then removes the bonuses.
        if (currentTrail) {
            currentTrail.GetComponent<WeaponTrail>().emit = false;
        }

        player.damageBoost -= dm;
        player.speedFactor /= sp;
    }

    public override void SetEndState() {

        player.SetWalk();

    }
}
