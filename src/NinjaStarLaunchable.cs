/*
 * Thrown star that flies in a straight line at constant speed and deals damage on contact.
 * DoLaunch sets the direction and, for launch types 1 and 3, makes a larger piercing version.
 * OnCollisionEnter only queues colliders, and each FixedUpdate runs ResolveCollisions on that
 * queue before setting the velocity. ResolveCollisions finds the nearest enemy and the nearest
 * HitBlocker, then blocks, damages or destroys the star. It is virtual so that RichochetLaunchable
 * can add bouncing.
 */
using System.Collections.Generic;
using UnityEngine;
using QuavoVio.Extensions;

public class NinjaStarLaunchable : LaunchableAttack
{
    public AudioSource source;
    public AudioClip clip;
    public float launchSpeed = 10;
    public float rotationSpeed = 5;
    public int damage = 2;
    protected Vector3 dir;
    private bool inLaunch;
    private float collTime = 0.05f;

    public Collider shotCollider;
    public CombatSystem.Hit_Strength strength;
    public CombatSystem.Damage_Type type;

    public WeaponTrail trail;
    public ParticleSystem hitParticles;
    /// <summary>
    /// When false, the star passes through the enemies it damages instead of being destroyed.
    /// </summary>
    protected bool destroyOnAnyCollision = true;


    public float maxTime = 5;
    float timer;
    /// <summary>
    /// previousPos is the position at the end of the last FixedUpdate and is restored after an
    /// enemy hit. lastPos is where the star was when a collision was queued, and it is the
    /// reference point for choosing the nearest collider.
    /// </summary>
    protected Vector3 previousPos;
    protected Vector3 lastPos;
    protected List<Collider> cols = new List<Collider>();





    public override void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount = 1)
    {
        if (loopSource)
            loopSource.Play();
        if (target != null)
        {
            // With a target, every launch type aims at the target's upper body.
            dir = target.position_upperBody.position - transform.position;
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

        switch (launchType)
        {
            case 0:
                destroyOnAnyCollision = true;
                break;
            case 1:
                destroyOnAnyCollision = false;
                // Piercing types trade speed for size and damage: the default speed of 10 becomes
                // about 6.67 and a damage of 2 becomes 4, before the launcher's boost and speed
                // factor are applied.
                launchSpeed /= 1.5f;
                transform.localScale *= 2f;
                damage = damage * 2;
                break;
            case 2:
                destroyOnAnyCollision = true;
                break;

            case 3:
                destroyOnAnyCollision = false;
                launchSpeed /= 1.5f;
                transform.localScale *= 2f;
                damage = damage * 2;
                break;
        }

        damage += launcher.GetDamageBoost();
        launchSpeed *= launcher.GetSpeedFactor();
        inLaunch = true;
        gameObject.AddComponent<Rigidbody>();
        RigidBody.useGravity = false;
        RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        RigidBody.AddRelativeTorque(new Vector3(0, rotationSpeed, 0));
        RigidBody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        trail.StartTrail();
    }
    void FixedUpdate()
    {
        if (inLaunch)
        {
            // Collisions queued during the previous physics step are handled before the new
            // velocity is set.
            ResolveCollisions();
            RigidBody.velocity = dir * (launchSpeed);
            timer += Time.deltaTime;
            if (timer > collTime)
            {
                shotCollider.enabled = true;
            }
            // A star that hits nothing is removed after maxTime, which is 5 seconds by default.
            if (timer > maxTime)
            {
                Destroy(gameObject);
            }
            previousPos = transform.position;


        }

    }

    void OnCollisionEnter(Collision col)
    {
        if (inLaunch)
        {
            cols.Add(col.collider);
            lastPos = transform.position;
        }
    }

    protected virtual void ResolveCollisions()
    {
        if (cols.Count > 0)
        {
            Enemy_CharacterController e = null;
            HitBlocker b = null;
            // Both start at the first collider, but each is compared only after e or b has been
            // set, because the null checks short-circuit.
            Collider lowestCollBlocker = cols[0];
            Collider lowestColl = cols[0];

            foreach (Collider c in cols)
            {
                Enemy_CharacterController enem = c.gameObject.GetComponentInAncestor<Enemy_CharacterController>();
                HitBlocker b1 = c.GetComponent<HitBlocker>();
                if (enem && enem.CapCollider)
                {
                    if (e == null || Vector3.Distance(enem.CapCollider.bounds.center, lastPos) < Vector3.Distance(lowestColl.bounds.center, lastPos))
                    {
                        e = enem;
                        lowestColl = enem.CapCollider;
                    }
                }
                if (b1)
                {
                    if (b == null || Vector3.Distance(c.bounds.center, lastPos) < Vector3.Distance(lowestCollBlocker.bounds.center, lastPos))
                    {
                        b = b1;
                        lowestCollBlocker = c;
                    }
                }



            }

            // The queue is replaced so that each collision is resolved once.
            cols = new List<Collider>();

            if (b != null)
            {
                if(source)
                    source.PlayOneShot(clip);
                // The blocker wins only when it is closer to lastPos than the nearest enemy's
                // capsule.
                if (e == null || Vector3.Distance(lowestCollBlocker.bounds.center, lastPos) < Vector3.Distance(lowestColl.bounds.center, lastPos))
                {
                    // Passes the player with hitStun off; Lid_Blocker's player overload ignores
                    // both and returns false.
                    b.DoBlock(Level_Controller.player, strength, false);
                    Debug.Break();
                    hitParticles.transform.parent = null;
                    hitParticles.Simulate(0.005f);
                    hitParticles.Play();
                    Destroy(gameObject);
                }
                else
                {
                    CombatSystem.DoEnemyDamageWithoutPause(e, damage, strength, type, dir, transform.position);
                    if (lowestColl && lowestColl.enabled && shotCollider.enabled && lowestColl.gameObject.activeInHierarchy)
                    {
                        // Ignoring further contacts with this enemy lets a piercing star pass
                        // through it without hitting it again on each step.
                        Physics.IgnoreCollision(lowestColl, shotCollider);
                    }
                    transform.position = previousPos;
                    if (destroyOnAnyCollision)
                        Destroy(gameObject);
                }
            }
            else if (e != null)
            {
                if (source)
                    source.PlayOneShot(clip);
                CombatSystem.DoEnemyDamageWithoutPause(e, damage, strength, type, dir, transform.position);
                if (lowestColl && lowestColl.enabled && shotCollider.enabled && lowestColl.gameObject.activeInHierarchy)
                {
                    Physics.IgnoreCollision(lowestColl, shotCollider);
                }
                transform.position = previousPos;
                if (destroyOnAnyCollision)
                    Destroy(gameObject);
                else if (e.GetComponent<Movable_Element>() != null)
                {
                    e.GetComponent<Movable_Element>().Hit(transform.position, damage, strength, type);
                }
            }
            else if (e == null || destroyOnAnyCollision)
            {
                if (source)
                        source.PlayOneShot(clip);
                hitParticles.transform.parent = null;
                hitParticles.Simulate(0.005f);
                hitParticles.Play();
                Destroy(gameObject);
            }
        }
    }
}
