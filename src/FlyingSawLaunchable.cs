/*
 * Flying saw projectile. DoLaunch picks a heading from the target or the launcher's orientation,
 * sets speed, size and damage for soft or hard throws, adds a spinning Rigidbody, and may spawn
 * two side copies. Contacts are only buffered in OnCollisionEnter. The next FixedUpdate resolves
 * them before it sets the velocity: a nearer HitBlocker stops the saw, an enemy takes damage while
 * the saw passes on, and anything else destroys it. Only the main saw tells the launcher when it
 * is destroyed.
 */
using System.Collections.Generic;
using QuavoVio.Extensions;
using UnityEngine;

public class FlyingSawLaunchable : LaunchableAttack
{
    public AudioSource source;
    public AudioClip clip;
    public float softSpeed = 20f;
    public float hardSpeed = 10f;
    public float rotationSpeed = 5f;
    public float hardtime = 1f;
    public float lateralSpeed = 25f;
    public Vector3 dir = Vector3.zero;
    public Vector3 rig = Vector3.zero;
    public int damage = 2;
    public bool inLaunch = false;
    public float launchSpeed;
    /// <summary>
    /// Set but not read anywhere in this class.
    /// </summary>
    private float collTime = 0.05f;
    public Collider shotCollider;
    public AnimationCurve hardCurve;
    private bool isHard;
    public CombatSystem.Hit_Strength strength;
    public CombatSystem.Damage_Type type;
    public WeaponTrail trail;
    public ParticleSystem hitParticles;
    public bool isMain = true;
    public float maxTime = 5f;
    private float timer = 0f;
    private List<Collider> cols = new List<Collider>();
    /// <summary>
    /// Pose snapshot taken at the end of each physics step, so an enemy hit can rewind the saw to
    /// it. lastPos is where the saw was at its latest contact, and collisions are ranked by
    /// distance from it.
    /// </summary>
    private Vector3 previousPos, previousRot, previousAngularVel, lastPos;

    public override void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount = 1)
    {
        if (loopSource)
        {
            loopSource.Play();
        }

        // A target overrides the launch type for aiming. Without one, types 0 and 1 fly along the
        // launcher's forward and types 2 and 3 straight down its negative up axis.
        if (target != null)
        {
            if (target.position_upperBody != null)
            {
                dir = (target.position_upperBody.position - transform.position);
            }
            else
            {
                dir = (target.transform.position - transform.position);
            }
        }
        else
        {
            switch (launchType)
            {
                case 0:
                    dir = launcher.transform.forward;
                    break;

                case 1:
                    dir = launcher.transform.forward;
                    break;

                case 2:
                    dir = -launcher.transform.up;
                    break;

                case 3:
                    dir = -launcher.transform.up;
                    break;
            }
        }
        dir.Normalize();

        bool shouldSplit = false;

        // Hard throws (1 and 3) fly at hardSpeed, scale the saw by 2, double damage and get the
        // lateral curve in FixedUpdate. Soft throws (0 and 2) use softSpeed, scale by 1.5 and can
        // split. For example, base damage 2 becomes 4 on a hard throw before the launcher's boost
        // is added.
        switch (launchType)
        {
            case 0: //soft
                if (launcher.specialActivated1)
                {
                    shouldSplit = true;
                }
                this.launchSpeed = softSpeed;
                this.transform.localScale *= 1.5f;
                break;
            case 1: //hard
                this.launchSpeed = hardSpeed;
                this.transform.localScale *= 2;
                isHard = true;
                damage *= 2;
                break;
            case 2: //soft ground
                if (launcher.specialActivated1)
                {
                    shouldSplit = true;
                }
                this.launchSpeed = softSpeed;
                this.transform.localScale *= 1.5f;
                break;
            case 3: //hard ground
                this.launchSpeed = hardSpeed;
                this.transform.localScale *= 2;
                isHard = true;
                damage *= 2;
                break;
        }

        damage += launcher.GetDamageBoost();
        launchSpeed *= launcher.GetSpeedFactor();
        inLaunch = true;
        trail.StartTrail();
        transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        // rig is fixed here, perpendicular to the flight direction. The hard-throw sideways push
        // uses it, so the curve bends relative to the launch heading, not the spinning transform.
        rig = transform.right;
        // The RigidBody getter re-queries while its cache is null, so the body added here is found
        // on the next line.
        gameObject.AddComponent<Rigidbody>();
        RigidBody.useGravity = false;
        RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        RigidBody.AddRelativeTorque(new Vector3(0,rotationSpeed,0));
        RigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        // Each copy is rotated 30 degrees either way about the saw's up axis. Copies are made
        // after the setup above, so they start from this object's modified state. Marking them not
        // main keeps the launcher's count at one per throw.
        if (shouldSplit)
        {
            GameObject tpM = Instantiate(gameObject);
            tpM.GetComponent<FlyingSawLaunchable>().dir = Quaternion.AngleAxis(30, transform.up)*dir;
            tpM.GetComponent<FlyingSawLaunchable>().rig = Quaternion.AngleAxis(30, transform.up) * rig;
            tpM.transform.rotation = Quaternion.LookRotation(tpM.GetComponent<FlyingSawLaunchable>().dir, transform.up);
            tpM.GetComponent<FlyingSawLaunchable>().isMain = false;

            GameObject tpM2 = Instantiate(gameObject);
            tpM2.GetComponent<FlyingSawLaunchable>().dir = Quaternion.AngleAxis(-30, transform.up) * dir;
            tpM2.GetComponent<FlyingSawLaunchable>().rig = Quaternion.AngleAxis(-30, transform.up) * rig;
            tpM2.GetComponent<FlyingSawLaunchable>().isMain = false;
            tpM2.transform.rotation = Quaternion.LookRotation(tpM2.GetComponent<FlyingSawLaunchable>().dir, transform.up);

        }
    }

    private void FixedUpdate()
    {
        if (inLaunch)
        {
            // Resolving first means a rewind to the previous pose happens before this step's
            // velocity is applied.
            ResolveCollisions();

            // Velocity is overwritten every step, so impacts never change the saw's speed or
            // heading.
            RigidBody.velocity = dir * launchSpeed;

            if (isHard)
            {
                // The sideways term follows hardCurve over timer/hardtime. For example, with
                // hardtime 1 and timer 0.5, it adds rig * hardCurve(0.5) * lateralSpeed.
                RigidBody.velocity += rig * hardCurve.Evaluate(timer / hardtime) * lateralSpeed;
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed step. Once timer passes maxTime (5 s
            // by default), the saw is removed whatever it has hit.
            timer += Time.deltaTime;
            if (timer > maxTime)
            {
                Destroy(gameObject);
            }

            shotCollider.enabled = true;

            // The snapshot is taken after collisions are resolved, so a rewind goes back to the
            // last pose that caused no hit.
            previousAngularVel = RigidBody.angularVelocity;
            previousRot = transform.eulerAngles;
            previousPos = transform.position;


        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (inLaunch)
        {
            // Several colliders may touch in one step. All of them are kept until the next
            // FixedUpdate picks the nearest enemy and the nearest blocker.
            cols.Add(col.collider);
            lastPos = transform.position;
        }
    }

    void ResolveCollisions()
    {
        if (cols.Count > 0)
        {
            Enemy_CharacterController target=null;
            HitBlocker blocker=null;

            // Both start at the first contact so distance comparisons always have a collider. The
            // target and blocker variables, not these, record whether a match was found.
            Collider hitCol = cols[0];
            Collider targetCol = cols[0];
            
            foreach (Collider col in cols)
            {
                Enemy_CharacterController c = col.gameObject.GetComponentInAncestor<Enemy_CharacterController>();
                HitBlocker b = col.GetComponent<Collider>().GetComponent<HitBlocker>();

                if (c && c.CapCollider)
                {
                    // An enemy replaces the current pick only if its capsule centre is closer to
                    // lastPos. For example, capsules 0.8 and 1.5 away leave the 0.8 one as target.
                    if (target == null || Vector3.Distance(c.CapCollider.bounds.center, lastPos) < Vector3.Distance(targetCol.bounds.center, lastPos))
                    {
                        target = c;
                        targetCol = c.CapCollider;
                    }

                }


                if (b)
                {
                    if (blocker == null || Vector3.Distance(col.bounds.center, lastPos) < Vector3.Distance(hitCol.bounds.center, lastPos))
                    {
                        blocker = b;
                        hitCol = col;
                    }
                }
            }

            // The buffer is cleared before handling, so each contact is resolved in one step only.
            cols = new List<Collider>();

            if (blocker != null)
            {
                if (source)
                {
                    source.PlayOneShot(clip);
                }

                // The blocker wins if no enemy was found or the blocker is closer to lastPos. For
                // example, blocker 0.4 away and enemy 1.2 away means the throw is blocked and the
                // saw is destroyed.
                if (target == null || Vector3.Distance(hitCol.bounds.center, lastPos) < Vector3.Distance(targetCol.bounds.center, lastPos))
                {
                    blocker.DoBlock(Level_Controller.player, strength);

                    // Particles are unparented so they keep playing after the saw is destroyed.
                    // The short Simulate call advances them slightly before Play.
                    hitParticles.transform.parent = null;

                    
                    hitParticles.Simulate(0.005f);
                    hitParticles.Play();

                    Destroy(gameObject);
                }
                else
                {
                    CombatSystem.DoEnemyDamageWithoutPause(target, damage, strength, type, dir, transform.position);
                    // Ignoring further collisions with this capsule lets the saw pass through and
                    // hit each enemy only once. The checks skip colliders that are disabled or
                    // inactive.
                    if (targetCol && targetCol.enabled && shotCollider.enabled && targetCol.gameObject.activeInHierarchy)
                    {
                        Physics.IgnoreCollision(targetCol, shotCollider);
                    }
                    // Rewinding to the pre-contact pose and spin removes any deflection from the
                    // contact. The next FixedUpdate sets the velocity again.
                    transform.position = previousPos;
                    transform.eulerAngles = previousRot;
                    RigidBody.angularVelocity = previousAngularVel;

                    if (target.GetComponent<Movable_Element>() != null)
                    {
                        target.GetComponent<Movable_Element>().Hit(transform.position, damage, strength, type);
                    }
                }
                
            }
            else if (target != null)
            {
                if (source)
                {
                    source.PlayOneShot(clip);
                }
                // Same as the enemy branch above, except the hit point passed on is lastPos rather
                // than the current position.
                CombatSystem.DoEnemyDamageWithoutPause(target, damage, strength, type, dir, lastPos);
                if (targetCol && targetCol.enabled && shotCollider.enabled && targetCol.gameObject.activeInHierarchy)
                {
                    Physics.IgnoreCollision(targetCol, shotCollider);
                }

                transform.position = previousPos;
                transform.eulerAngles = previousRot;
                RigidBody.angularVelocity = previousAngularVel;

                if (target.GetComponent<Movable_Element>() != null)
                {
                    target.GetComponent<Movable_Element>().Hit(transform.position, damage, strength, type);
                }
            }
            else if (target == null)
            {
                if (source)
                {
                    source.PlayOneShot(clip);
                }

                hitParticles.transform.parent = null;
                hitParticles.Simulate(0.005f);
                hitParticles.Play();

                Destroy(gameObject);
            }

        }
    }

    private void OnDestroy()
    {
        // Split copies have isMain false, so one throw releases only one slot in the launcher's
        // count.
        if (isMain && launcher)
        {
            launcher.LaunchedDestroyed();
        }
    }


}
