/*
 * Throws a charge that sticks to the first surface it touches and waits to be detonated. DoLaunch
 * picks a direction and speeds from the charge amount, adds a Rigidbody and subscribes Explode to
 * the C4Controller; if ground lies within two units below the player, the charge sticks at once.
 * FixedUpdate moves it by launch type until a contact calls Stick, which aligns it to the surface,
 * parents it to the hit object and drops the Rigidbody. The controller's ExplodeAll later calls
 * Explode, which damages the area, applies modifiers and destroys the charge; OnDestroy then
 * unsubscribes it.
 */
using System;
using UnityEngine;
using Pool;
using QuavoVio.Extensions;

public class C4Launcher : LaunchableAttack
{
    public AnimationCurve groundHorizontalCurve;
    public AnimationCurve groundVerticalCurve;
    public Vector3 dir;
    public Vector3 dirUp;
    public bool inLaunch;
    
    public Collider shotCollider;
    /// <summary>
    /// Launch type from DoLaunch; it selects the motion used in FixedUpdate.
    /// </summary>
    private int typeOfLaunch;
    float holdamount;
    public float launchTime = 2;
    public float minlaunchSpeed = 25;
    public float maxlaunchSpeed = 15;
    public float minVerticallaunchSpeed;
    public float maxVerticallaunchSpeed;
    public float rotationSpeed = 50;
    protected float launchSpeed;
    protected float verticallaunchSpeed;

    public WeaponTrail trail;

    private bool explodesOnContactWithEnemy;

    public int damage = 4;
    private float collTime = 0.05f;
    public CombatSystem.Hit_Strength strength;
    public CombatSystem.Damage_Type type;

    public GameObject playerMod;
    public GameObject enemyMod;

    [SerializeField]
    private ParticlePool explosionPool;

    [SerializeField]
    private LayerMask stickLayers;

    public LayerMask explosionLayers;
    public float explosionRadious;

    private float timer;
    /// <summary>
    /// Set once the charge is stuck, so OnDisable still destroys a charge that is no longer in
    /// flight.
    /// </summary>
    private bool ticking;

    public override void DoLaunch(int launchType, LaunchableWeaponController launchController,
        Enemy_CharacterController target, float amount)
    {
        if(loopSource){
            loopSource.Play();
        }
        typeOfLaunch = launchType;
        holdamount = amount;
        //if target keep target
        if(target != null){
            dir = target.position_upperBody.position - transform.position;
            // With a target, center and ground launches still drop straight down along the
            // launcher's down axis, while alt and slam launches keep aiming at the target.
            switch (launchType) {
                case LaunchableWeaponController.CENTER_LAUNCH:
                case LaunchableWeaponController.GROUND_LAUNCH:
                    dir = -launchController.transform.up;
                break;
            }
            
        }
        //else, decide by futureLaunchDir
        else
        {
            switch (launchType) {
                case LaunchableWeaponController.CENTER_LAUNCH:
                    dir = launchController.transform.forward;
                break;

                case LaunchableWeaponController.ALT_LAUNCH:
                    dir = launchController.transform.forward;
                break;

                case LaunchableWeaponController.GROUND_LAUNCH:
                    dir = -launchController.transform.up;
                break;
                case LaunchableWeaponController.GROUND_SLAM_LAUNCH:
                    dir = -launchController.transform.up;
                break;
            }
        }

        dir.Normalize();
        inLaunch = true;

        dirUp = Vector3.up;

        // Makes dir unit length and turns dirUp into the up vector perpendicular to it, so the
        // vertical and horizontal parts of the alt arc do not overlap.
        Vector3.OrthoNormalize(ref dir, ref dirUp);
        // Both speeds interpolate by amount. With the defaults of 25 and 15, amount 0 gives 25 and
        // amount 1 gives 15 before the speed factor is applied.
        launchSpeed = (minlaunchSpeed + ((maxlaunchSpeed - minlaunchSpeed) * amount)) * launchController.GetSpeedFactor();
        verticallaunchSpeed = (minVerticallaunchSpeed + ((maxVerticallaunchSpeed - minVerticallaunchSpeed) * amount))
            * launcher.GetSpeedFactor();

        explodesOnContactWithEnemy = launchController.specialActivated1;

        // Adds the boost onto the damage field itself.
        damage += launchController.GetDamageBoost();

        trail.StartTrail();

        gameObject.AddComponent<Rigidbody>();
        RigidBody.useGravity = false;
        RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        RigidBody.AddRelativeTorque(new Vector3(0, rotationSpeed, 0));
        RigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        ((C4Controller)launchController).SubscribeC4(Explode);

        // Ground check: a ray cast 2 units down from half a unit above the player's position. A
        // hit on stickLayers places the charge 0.2 above the surface and sticks it immediately,
        // skipping flight.
        Vector3 playerCenter = Level_Controller.player.transform.position + Vector3.up * 0.5f;

        RaycastHit stickPoint = new RaycastHit();

        if(Physics.Raycast(playerCenter, Vector3.down, out stickPoint, 2f, stickLayers.value)){
            transform.position = stickPoint.point + stickPoint.normal * 0.2f;
            Stick(stickPoint.collider, stickPoint.point);
        }
        
    }
    private void FixedUpdate()
    {
        if(inLaunch) {
            switch (typeOfLaunch) {
                case LaunchableWeaponController.CENTER_LAUNCH:
                    // Center launch ignores dir and sinks slowly at 0.5 units per second.
                    RigidBody.velocity = -Vector3.up * 0.5f;
                break;

                case LaunchableWeaponController.ALT_LAUNCH:
                    // Alt launch follows an arc: both curves are sampled at timer/launchTime and
                    // scale the vertical and horizontal speeds.
                    Vector3 movHard = dirUp * groundVerticalCurve.Evaluate(timer / launchTime) * verticallaunchSpeed
                        + dir * groundHorizontalCurve.Evaluate(timer / launchTime) * launchSpeed;
                    RigidBody.velocity = movHard;
                break;

                case LaunchableWeaponController.GROUND_LAUNCH:
                RigidBody.velocity = dir * launchSpeed;
                break;
                case LaunchableWeaponController.GROUND_SLAM_LAUNCH:
                RigidBody.velocity = dir * launchSpeed;
                break;
            }
            timer += Time.deltaTime;
            // The collider turns on 0.05 s after launch.
            if (timer > collTime){
                shotCollider.enabled = true;
            }
        }
    }
    private void OnCollisionEnter(Collision col){
        if (inLaunch){
            Stick(col.collider, col.contacts[0].point);
        }
    }
    private void OnCollisionStay(Collision col){
        if (inLaunch){
            // Retried on each step while the contact lasts, since Stick only acts when its raycast
            // hits.
            Stick(col.collider, col.contacts[0].point);
        }
    }

    /// <summary>
    /// Casts a ray at the touched collider alone to get the exact surface point and normal.
    /// Example: for a charge 0.2 above the contact, the ray starts one unit further back, 1.2 away,
    /// with length 0.2 + 1.1 = 1.3, which is enough to reach the surface.
    /// </summary>
    private void Stick(Collider coll, Vector3 point){
        RaycastHit hit = new RaycastHit();

        if (coll.Raycast(new Ray(transform.position - (point - transform.position).normalized, point - transform.position),
            out hit, (point - transform.position).magnitude + 1.1f)){
            Vector3 normal = hit.normal;
            Vector3 forward = transform.forward;
            // Keeps the current heading but makes it perpendicular to the normal, so LookRotation
            // points the charge's up along the surface normal.
            Vector3.OrthoNormalize(ref normal, ref forward);

            transform.position = hit.point + hit.normal * 0.05f;
            transform.rotation = Quaternion.LookRotation(forward, normal);
            // Parenting lets the charge follow the object it hit; the Rigidbody is removed so
            // physics no longer moves it.
            transform.parent = coll.transform;
            ticking = true;
            // Ending inLaunch stops the FixedUpdate motion and any further sticking.
            inLaunch = false;
            timer = 0;
            shotCollider.enabled = false;
            Destroy(gameObject.GetComponent<Rigidbody>()); 
        }
    }

    /// <summary>
    /// Reached through C4Controller.ExplodeAll. Plays the pooled effect, runs area damage and
    /// shakes the camera, then overlaps the same radius and layers to add modifiers.
    /// </summary>
    protected virtual void Explode(){
            explosionPool.Play(transform.position, transform.rotation);
			CombatSystem.DoExplosion(transform.position, explosionRadious, damage, strength, type, explosionLayers, 0.25f, true);

            Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadious, (int)explosionLayers);
            Level_Controller.ShakeCam(0.25f, transform.position);
            foreach(Collider col in cols){
                if(col.gameObject.GetComponent<Player_CharacterController>() && playerMod){
					// The player modifier is placed at half the capsule height above the player's
					// position and parented to the player.
					GameObject mod = (GameObject) Instantiate(playerMod, Level_Controller.player.transform.position 
						+ Level_Controller.player.transform.up * Level_Controller.player.CapCollider.height / 2, Quaternion.identity);
					mod.transform.parent = Level_Controller.player.transform;
					Level_Controller.player.AddModifier(mod.GetComponent<Player_Modifier>());
				}

                Enemy_CharacterController enemyController = CombatSystem.GetEnemyController(col);
                if(enemyController && enemyMod){
					GameObject mod = (GameObject) Instantiate(enemyMod, enemyController.transform.position, Quaternion.identity);
					mod.transform.parent = enemyController.transform;
					enemyController.AddModifier(mod.GetComponent<Enemy_Modifier>());
				}
            }
            Destroy(gameObject);
    }

    /// <summary>
    /// Unsubscribing keeps ExplodeAll from calling a destroyed charge.
    /// </summary>
    private void OnDestroy(){
        launcher.LaunchedDestroyed();
        ((C4Controller)launcher).DeSubscribeC4(Explode);
    }
    private void OnDisable()
    {
        if(inLaunch || ticking)
        {
            Destroy(gameObject);
        }
    }
}
