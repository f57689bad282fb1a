/*
 * Flies a thrown boomerang out and back. DoLaunch fixes a direction, damage and speed from the
 * charge amount and adds a Rigidbody. FixedUpdate then sets the velocity each physics step from
 * speedCurve, sampled at timer/backTime, and steers toward the player once the curve goes
 * negative. OnCollisionEnter only buffers colliders. ResolveCollisions runs at the start of the
 * next FixedUpdate: it picks the nearest enemy hurt box or hit blocker, applies damage or a block,
 * rewinds the pose one step and moves timer to backTime or beyond so the return starts. Colliders
 * already hit are ignored until timer passes backTime, then restored once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuavoVio.Extensions;

public class Boomerang : LaunchableAttack
{
    public AudioSource source;
    public AudioClip clip;
    public Vector3 dir;
    public bool inLaunch;
    private float launchSpeed;
    /// <summary>
    /// Interpolated by the charge amount: with these defaults amount 0 gives 25 and amount 1 gives
    /// 15, before the launcher's speed factor is applied.
    /// </summary>
    public float minlaunchSpeed = 25;
    public float maxlaunchSpeed = 15;
    public float rotationSpeed = 5;

    /// <summary>
    /// Point on the timer scale where the curve is sampled at 1. Passing it marks the return leg,
    /// restores ignored collisions and changes how hits move the timer.
    /// </summary>
    public float backTime = 1;
    
    public Collider shotCollider;

    public AnimationCurve speedCurve;
    /// <summary>
    /// shotCollider is switched on each step once timer exceeds this value.
    /// </summary>
    private float collTime = 0.05f;
    /// <summary>
    /// Charge amount from DoLaunch, reused to scale how fast timer advances.
    /// </summary>
    float timeamount;
    private int damage;
    /// <summary>
    /// Timer rate is interpolated by charge. Amount 0 advances timer at 3x deltaTime and amount 1
    /// at 1x, so with backTime 1 a low charge turns back after about 0.33 s and a full charge after
    /// about 1 s.
    /// </summary>
    public float minTimeFactor = 3;
    public float maxTimeFactor = 1;

    public float mindamage = 2;
    public float maxdamage = 4;
    public CombatSystem.Hit_Strength strength;
    public CombatSystem.Damage_Type type;
    public WeaponTrail trail;
    /// <summary>
    /// Copied from the launcher's specialActivated1. When set, an enemy hit during the outward leg
    /// does not cut that leg short.
    /// </summary>
    private bool goesThrough;
    public ParticleSystem hitParticles;
    public bool alwaysHorizontal;
	public GameObject enemyMod;

    private float timer;
    private Vector3 previousPos;
    private Vector3 previousRot;
    private Vector3 previousAngularVel;
    /// <summary>
    /// Ensures the ignored colliders are restored only once per flight.
    /// </summary>
    private bool reseted = false;
    /// <summary>
    /// Colliders whose collisions with shotCollider were turned off after a hit; they are
    /// re-enabled when the return leg begins.
    /// </summary>
    private List<Collider> ignoredColliders = new List<Collider>();
    /// <summary>
    /// Buffer filled by OnCollisionEnter and emptied by ResolveCollisions on each physics step.
    /// </summary>
    private List<Collider> cols = new List<Collider>();
    /// <summary>
    /// Boomerang position at the latest buffered contact, used to rank hits by distance and to
    /// place particles.
    /// </summary>
    private Vector3 lastPos;

    public override void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount)
    {
        if(loopSource){
            loopSource.Play();
        }
        goesThrough = launcher.specialActivated1;
        timeamount = amount;
        //if target keep target
        if(target != null){
            // Aims at the target's upper body; the launch type is ignored in that case.
            dir = target.position_upperBody.position - transform.position;
        }
        //else, decide by futureLaunchDir
        else
        {
            switch (launchType) {
                case LaunchableWeaponController.CENTER_LAUNCH:
                    dir = launcher.transform.forward;
                break;

                case LaunchableWeaponController.ALT_LAUNCH:
                    dir = launcher.transform.forward;
                break;

                case LaunchableWeaponController.GROUND_LAUNCH:
                    dir = -launcher.transform.up;
                break;
                case LaunchableWeaponController.GROUND_SLAM_LAUNCH:
                    dir = -launcher.transform.up;
                break;
            }
        }

        // Normalised so the velocity magnitude equals the computed speed on the outward leg.
        dir.Normalize();

        // Example: mindamage 2, maxdamage 4 and amount 0.5 give 2 + 1 = 3, and then the launcher's
        // damage boost is added.
        damage = Mathf.RoundToInt(mindamage + ((maxdamage - mindamage) * amount)) + launcher.GetDamageBoost();
        launchSpeed = (minlaunchSpeed + ((maxlaunchSpeed - minlaunchSpeed) * amount)) * launcher.GetSpeedFactor();

        inLaunch = true;

        trail.StartTrail();

        if(alwaysHorizontal){
            transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        }


        // The physics body is created at launch with no gravity, a spin torque around local Y, and
        // continuous dynamic detection so fast flight still reports contacts.
        gameObject.AddComponent<Rigidbody>();
        RigidBody.useGravity = false;
        RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        RigidBody.AddRelativeTorque(new Vector3(0, rotationSpeed, 0));
        RigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    private void FixedUpdate()
    {
        if (inLaunch) {
            // Hits buffered during the previous simulation step are handled before the new
            // velocity is set.
            ResolveCollisions();
            float speed = launchSpeed * speedCurve.Evaluate(timer / backTime);
            // First step past backTime: each ignored collider that is still active gets its
            // collision with shotCollider turned back on. Both colliders are briefly enabled for
            // the call, and their earlier enabled states are restored afterwards.
            if (!reseted && timer > backTime){
                reseted = true;
                foreach (Collider coll in ignoredColliders){
                    if(coll != null && coll.gameObject.activeInHierarchy){
                        bool wasnotenabled = !coll.enabled;
                        bool wasnotenabled2 = !shotCollider.enabled;
                        coll.enabled = true;
                        shotCollider.enabled = true;
                        Physics.IgnoreCollision(coll, shotCollider, false);
                        if(wasnotenabled)
                            coll.enabled = false;
                        if(wasnotenabled2){
                            shotCollider.enabled = false;
                        }
                    }
                }
            }
            // A negative curve value reverses the motion. dir points from one unit above the
            // player toward the boomerang, so multiplying by the negative speed heads back there;
            // because dir is not normalised here, the pull grows with distance.
            if(speed < 0){
                dir = transform.position - Level_Controller.player.transform.position - Vector3.up;
            }
            RigidBody.velocity = dir * speed;
            timer += Time.deltaTime * (minTimeFactor + (maxTimeFactor - minTimeFactor) * timeamount);
            if (timer > collTime){
                shotCollider.enabled = true;
                previousAngularVel = RigidBody.angularVelocity;
            }

            // The pose of this step is kept so that ResolveCollisions can rewind to it after a
            // contact.
            previousRot = transform.eulerAngles;
            previousPos = transform.position;
            // Lifetime cap: without hits, 20 timer units is about 6.7 s at the lowest charge and
            // 20 s at full charge.
            if(timer > 20){
                Destroy(gameObject);
            }
        }
    }
    

    /// <summary>
    /// Disabling a flying boomerang removes it instead of leaving it paused mid-air.
    /// </summary>
    private void OnDisable()
    {
        if(inLaunch)
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Ranks all buffered contacts in one pass, finding the enemy whose capsule centre is closest
    /// to lastPos and the closest HitBlocker collider. Then one branch runs: a block (if the
    /// blocker is nearer than the enemy, or there is no enemy), enemy damage, or a plain bounce off
    /// scenery.
    /// </summary>
    private void ResolveCollisions(){
        if(cols.Count > 0){
            Enemy_CharacterController enemyController = null;
            HitBlocker hitBlocker = null;
            // Both seeds are only comparison placeholders; the null checks on the chosen
            // components decide whether a candidate exists.
            Collider colIntoHitBlocker = cols[0];
            Collider colIntoHurtBox = cols[0];
            foreach(Collider col in cols){
                // An enemy is found from any of its child colliders, but its CapCollider is what
                // gets ranked and later ignored.
                Enemy_CharacterController enCont = col.gameObject.GetComponentInAncestor<Enemy_CharacterController>();
                HitBlocker hBlocker = col.GetComponent<HitBlocker>();
                if(enCont && enCont.CapCollider){
                    if(enemyController == null || Vector3.Distance(enCont.CapCollider.bounds.center, lastPos) < Vector3.Distance(colIntoHurtBox.bounds.center, lastPos)){
                        enemyController = enCont;
                        colIntoHurtBox = enCont.CapCollider;
                    }
                }
                
                if(hBlocker){
                    if(hitBlocker == null || Vector3.Distance(col.bounds.center, lastPos) < Vector3.Distance(colIntoHitBlocker.bounds.center, lastPos)){
                        hitBlocker = hBlocker;
                        colIntoHitBlocker = col;
                    }
                }

                Player_CharacterController player = col.gameObject.GetComponent<Player_CharacterController>();
                // Touching the player ends the flight. The particles are detached first so they
                // survive the destroy.
                if(player != null){
                    hitParticles.transform.parent = null;
                    hitParticles.transform.position = lastPos;
                    hitParticles.Simulate(0.005f);
                    hitParticles.Play();
                    Destroy(gameObject);
                }

                // On the return leg every active collider touched is ignored from then on, so the
                // boomerang passes through instead of bouncing again.
                if (timer > backTime && col != null && col.enabled && col.gameObject.activeInHierarchy){
                    bool wasnotenabled = !col.enabled;
                    col.enabled = true;
                    
                    Physics.IgnoreCollision(col, shotCollider);
                    ignoredColliders.Add(col);
                    if(wasnotenabled)
                        col.enabled = false;
                }
                }
            // The buffer is replaced so each contact is handled only once.
            cols = new List<Collider>();
            
            // The blocker branch runs when no enemy was found or the found enemy is still active.
            if(hitBlocker != null && (enemyController == null || enemyController.gameObject.activeInHierarchy)){
                // The nearer of blocker and hurt box wins; equal distances go to the enemy.
                if(enemyController == null || Vector3.Distance(colIntoHitBlocker.bounds.center, lastPos) < Vector3.Distance(colIntoHurtBox.bounds.center, lastPos)){
                    if(source)
                        source.PlayOneShot(clip);
                    hitBlocker.DoBlock(Level_Controller.player, strength, false);
                    // Timer jumps to 1.5 x backTime (1.5 with backTime 1), straight into the
                    // return leg.
                    timer = backTime + backTime / 2;
                    hitParticles.transform.parent = null;
                    hitParticles.transform.position = lastPos;
                    hitParticles.Simulate(0.005f);
                    hitParticles.Play();
                    
                }
                else
                {
                    CombatSystem.DoEnemyDamageWithoutPause(enemyController, damage, this.strength, type, dir, lastPos);
                    if(source)
                        source.PlayOneShot(clip);
                    if(enemyMod){
                        GameObject mod = (GameObject) Instantiate(enemyMod, enemyController.transform.position, Quaternion.identity);
                        mod.transform.parent = enemyController.transform;
                        enemyController.AddModifier(mod.GetComponent<Enemy_Modifier>());
                    }
                    if(colIntoHurtBox != null && shotCollider.enabled)
                    {
                        bool wasnotenabled = !colIntoHurtBox.enabled;
                        colIntoHurtBox.enabled = true;
                        Physics.IgnoreCollision(colIntoHurtBox, shotCollider);
                        ignoredColliders.Add(colIntoHurtBox);
                        if(wasnotenabled)
                            colIntoHurtBox.enabled = false;
                    }
                    // Rewinding to the pose before contact keeps the boomerang from sinking into
                    // what it hit.
                    transform.position = previousPos;
                    transform.eulerAngles = previousRot;
                    RigidBody.angularVelocity = previousAngularVel;
                    timer = backTime + backTime / 2;
                }
                // The blocker's collider is ignored as well, whichever side won, so it is not hit
                // again on the next step.
                if(shotCollider.enabled){
                    bool wasnotenabled = !colIntoHitBlocker.enabled;
                    colIntoHitBlocker.enabled = true;
                    Physics.IgnoreCollision(colIntoHitBlocker, shotCollider);
                    ignoredColliders.Add(colIntoHitBlocker);
                    if(wasnotenabled)
                        colIntoHitBlocker.enabled = false;
                }
                transform.position = previousPos;
                transform.eulerAngles = previousRot;
                RigidBody.angularVelocity = previousAngularVel;

                // Applies on the outward leg only: if there is no enemy, or goesThrough is off,
                // timer is set to backTime to start the return. After a 1.5 x backTime jump this
                // never fires.
                if(enemyController == null && timer < backTime || timer < backTime && !goesThrough){
                        timer = backTime;
                }
            }
            //if enemy
            else if(enemyController != null && enemyController.gameObject.activeInHierarchy){
                CombatSystem.DoEnemyDamageWithoutPause(enemyController, damage, this.strength, type, dir, lastPos);
                if(source)
                    source.PlayOneShot(clip);
                if(enemyMod){
                    GameObject mod = (GameObject) Instantiate(enemyMod, enemyController.transform.position, Quaternion.identity);
                    mod.transform.parent = enemyController.transform;
                    enemyController.AddModifier(mod.GetComponent<Enemy_Modifier>());
                }

                if(colIntoHurtBox != null && colIntoHurtBox.gameObject.activeInHierarchy && shotCollider.enabled)
                {
                    bool wasnotenabled = !colIntoHurtBox.enabled;
                    colIntoHurtBox.enabled = true;
                    Physics.IgnoreCollision(colIntoHurtBox, shotCollider);
                    ignoredColliders.Add(colIntoHurtBox);
                    if(wasnotenabled)
                        colIntoHurtBox.enabled = false;
                }

                transform.position = previousPos;
                transform.position = previousPos;
                transform.eulerAngles = previousRot;
                RigidBody.angularVelocity = previousAngularVel;
                
                // Here enemyController is set, so only goesThrough decides whether the outward leg
                // ends.
                if(enemyController == null && timer < backTime || timer < backTime && !goesThrough){
                        timer = backTime;
                }
                // Enemies that also carry a Movable_Element receive the hit at the rewound
                // position.
                if(enemyController.GetComponent<Movable_Element>() != null){
                    enemyController.GetComponent<Movable_Element>().Hit(transform.position, damage, this.strength, type);
                }
            }
            //wall bounce
            else if(enemyController == null){
                if(source)
                    source.PlayOneShot(clip);
                hitParticles.transform.parent = null;
                hitParticles.transform.position = lastPos;
                hitParticles.Simulate(0.005f);
                hitParticles.Play();

                transform.position = previousPos;
                transform.eulerAngles = previousRot;
                RigidBody.angularVelocity = previousAngularVel;


                if(enemyController == null && timer < backTime || timer < backTime && !goesThrough){
                        timer = backTime;
                }
            }
        }
    }

    /// <summary>
    /// Only buffers the contact. Results are applied in the next FixedUpdate so that several
    /// contacts from one step can be compared.
    /// </summary>
    private void OnCollisionEnter(Collision col){
        if (inLaunch){
            cols.Add(col.collider);
            lastPos = transform.position;
        }
    }
}
