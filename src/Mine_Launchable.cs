/*
 * Launched mine that flies according to one of four launch types, sticks to the first surface it
 * hits, and arms an explosion trigger after a delay. DoLaunch picks the direction and speed and
 * adds a Rigidbody. FixedUpdate drives the velocity while inLaunch, then counts down the fuse
 * while ticking. Stick switches the mine from flight to ticking, and SetExplodable enables the
 * trigger. The first trigger entry after that runs Explode, which deals area damage, attaches
 * modifiers and destroys the mine.
 */
using UnityEngine;

public class Mine_Launchable : LaunchableAttack
{
    public float launchTime = 2;
    public float minlaunchSpeed = 25;
    public float maxlaunchSpeed = 15;
    public float rotationSpeed = 50;
    public int damage = 4;

    public AnimationCurve groundHorizontalCurve;
    public AnimationCurve groundVerticalCurve;


    public Vector3 dir;
    public Vector3 dirUp;
    public bool inLaunch;
    public Collider shotCollider;
    public Collider explosionTrigger;
    private int typeOfLaunch;
    private float holdamount;
    private float collTime = 0.05f;

    private float launchSpeed;

    public WeaponTrail trail;
    private bool explodesOnContactWithEnemy;

    public CombatSystem.Hit_Strength strength;
    public CombatSystem.Damage_Type type;
    public GameObject playerMod;
    public GameObject enemyMod;

    public LayerMask explosionLayers;
    public float explosionRadious;

    public float tickingtime = 2;
    public ParticleSystem explosionParticles;
    public ParticleSystem clickParticles;

    float timer;
    private bool ticking;
    private bool explosionReady;

    private bool canExplode;

    public override void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount)
    {
        if (loopSource)
            loopSource.Play();
        typeOfLaunch = launchType;
        holdamount = amount;

        if (target != null)
        {
            // With a target, types 0 and 2 still drop straight down from the launcher, while types
            // 1 and 3 keep this aim at the target's upper body.
            dir = target.position_upperBody.position - transform.position;
            switch (launchType)
            {
                case 0:
                    dir = -launcher.transform.up;
                    break;
                case 2:
                    dir = -launcher.transform.up;
                    break;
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

        inLaunch = true;
        dirUp = Vector3.up;
        // Makes dirUp perpendicular to dir, so the vertical and horizontal curves in FixedUpdate
        // act on separate axes.
        Vector3.OrthoNormalize(ref dir, ref dirUp);

        // Blends linearly from min to max by amount, then scales the result: with the defaults and
        // an amount of 0.5, 25 + (15 - 25) * 0.5 = 20 before the speed factor.
        launchSpeed = (minlaunchSpeed + (maxlaunchSpeed - minlaunchSpeed) * amount) * launcher.GetSpeedFactor();

        explodesOnContactWithEnemy = (bool)(UpgradeValue<bool>)launcher.specialActivated1;

        // The boost is added to the damage field itself.
        damage += launcher.GetDamageBoost();
        trail.StartTrail();
        // The mine has no Rigidbody until launch, and Stick destroys it again, so physics moves
        // the mine only during flight.
        gameObject.AddComponent<Rigidbody>();
        RigidBody.useGravity = false;
        RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        RigidBody.AddRelativeTorque(new Vector3(0, rotationSpeed, 0));
        RigidBody.collisionDetectionMode = CollisionDetectionMode.Continuous;
    }


    void FixedUpdate()
    {
        if (inLaunch)
        {
            switch (typeOfLaunch)
            {
                case 0:
                    // Type 0 sinks at 0.5 units per second instead of flying.
                    RigidBody.velocity = -Vector3.up * 0.5f;
                    break;
                case 1:
                    // Both curves are sampled at the elapsed time divided by launchTime, so with
                    // the default they run from 0 to 1 over 2 seconds of flight.
                    Vector3 v = (dirUp * groundVerticalCurve.Evaluate(timer / launchTime) * (launchSpeed) + dir * groundHorizontalCurve.Evaluate(timer / launchTime) * (launchSpeed));
                    RigidBody.velocity = v;
                    break;
                case 2:
                    RigidBody.velocity = dir * (launchSpeed);
                    break;
                case 3:
                    RigidBody.velocity = dir * (launchSpeed);
                    break;
            }
            timer += Time.deltaTime;
            // The shot collider stays off for the first 0.05 seconds of flight.
            if (timer > collTime)
            {
                shotCollider.enabled = true;
            }
        }
        else if (ticking)
        {
            timer += Time.deltaTime;
            // Stick reset timer to zero, so the fuse counts from the moment the mine attached.
            if (timer > tickingtime)
            {
                SetExplodable();
            }
        }

    }

    void OnCollisionEnter(Collision col)
    {
        if (inLaunch)
            Stick(col.collider, col.contacts[0].point);
    }



    void OnCollisionStayCollision(Collision col)
    {
        if (inLaunch)
            Stick(col.collider, col.contacts[0].point);
    }

    void OnTriggerEnter(Collider coll)
    {
        if (canExplode)
        {
            // The flag is cleared first, so a later trigger entry cannot run Explode again.
            canExplode = false;
            Explode();
        }
    }

    void Stick(Collider coll, Vector3 point)
    {
        RaycastHit hit1;
        // Casts from the mine's centre toward the contact point, reaching 0.1 past it, to get the
        // surface normal; if the ray misses, the mine keeps flying.
        if (coll.Raycast(new Ray(transform.position, point - transform.position), out hit1, (point - transform.position).magnitude + 0.1f))
        {
            Vector3 newUp, newForward;
            newUp = hit1.normal;
            newForward = transform.forward;


            // Keeps the current forward as close as possible while making it perpendicular to the
            // surface normal.
            Vector3.OrthoNormalize(ref newUp, ref newForward);

            transform.position = hit1.point + hit1.normal * 0.05f;
            transform.rotation = Quaternion.LookRotation(newForward, newUp);

            // Parenting to the hit collider makes the mine move along with that surface.
            transform.parent = coll.transform;
            ticking = true;
            inLaunch = false;
            timer = 0;
            shotCollider.enabled = false;
            Destroy(RigidBody);
        }
    }

    void SetExplodable()
    {
        explosionTrigger.enabled = true;
        canExplode = true;
        ticking = false;
        clickParticles.Play();
    }
    protected virtual void Explode()
    {
        // The particles are unparented so they survive the Destroy at the end of this method.
        explosionParticles.transform.parent = null;
        explosionParticles.Simulate(0.0005f, true);
        explosionParticles.Play();
        CombatSystem.DoExplosion(transform.position, explosionRadious, damage, strength, type, explosionLayers, 0.25f, true);
        Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadious, explosionLayers);
        Level_Controller.ShakeCam(0.25f, transform.position);
        // Modifiers are attached once per collider found in the sphere, and the player modifier is
        // placed at half the capsule height.
        foreach (Collider col in cols)
        {
            if (col.gameObject.GetComponent<Player_CharacterController>() && playerMod)
            {
                GameObject mod = Instantiate(playerMod, Level_Controller.player.transform.position + Level_Controller.player.transform.up * Level_Controller.player.CapCollider.height / 2, Quaternion.identity);
                mod.transform.parent = Level_Controller.player.transform;
                Level_Controller.player.AddModifier(mod.GetComponent<Player_Modifier>());
            }

            Enemy_CharacterController c = CombatSystem.GetEnemyController(col);
            if (c && enemyMod)
            {
                GameObject mod = Instantiate(enemyMod, c.transform.position, Quaternion.identity);
                mod.transform.parent = c.transform;
                c.AddModifier(mod.GetComponent<Enemy_Modifier>());
            }
        }
        Destroy(gameObject);
    }
}
