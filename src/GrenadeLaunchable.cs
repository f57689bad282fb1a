/*
 * Grenade projectile launched by LaunchableWeaponController. DoLaunch fixes a heading, an up
 * vector orthogonal to it, and horizontal and vertical speeds from the hold amount. FixedUpdate
 * then shapes velocity with curves for types 0 and 1, or flies straight for types 2 and 3, until
 * launchTime runs out. Contacts either explode it, depending on the launch type and specials, or
 * bounce its horizontal heading off walls. Explode deals area damage, attaches modifiers to the
 * player or enemies in range, and removes the grenade.
 */
using UnityEngine;

public class GrenadeLaunchable : LaunchableAttack
{
    public AnimationCurve groundHorizontalCurveSoft;
    public AnimationCurve groundVerticalCurveSoft;
    public AnimationCurve groundHorizontalCurveHard;
    public AnimationCurve groundVerticalCurveHard;
    public float launchTime = 2f;
    public float minlaunchSpeed = 25f;
    public float maxlaunchSpeed = 15f;
    public float rotationSpeed = 50f;
    public Vector3 dir = Vector3.zero;
    public Vector3 dirUp;
    public int damage = 4;
    public bool inLaunch = false;
    /// <summary>
    /// Set but not read anywhere in this class.
    /// </summary>
    private float collTime = 0.2f;
    public Collider shotCollider;
    protected int typeOfLaunch;
    private float holdamount = 0;
    public float minVerticallaunchSpeed;
    public float maxVerticallaunchSpeed;
    protected float launchSpeed;
    protected float verticallaunchSpeed;
    public WeaponTrail trail;
    private bool explodesOnContactWithEnemy = false, explodesOnContact = false;
    public CombatSystem.Hit_Strength strength;
    public CombatSystem.Damage_Type type;
    public GameObject playerMod, enemyMod;
    public LayerMask explosionLayers;
    public float explosionRadious;
    public ParticleSystem explosionParticles;
    protected float timer = 0f;

    public override void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount)
    {
        if (loopSource)
        {
            loopSource.Play();
        }

        typeOfLaunch = launchType;
        holdamount = amount;
        // With a target the grenade aims at its upper body. Type 2 still drops straight down the
        // launcher's negative up axis.
        if (target != null)
        {
            dir = target.position_upperBody.position - transform.position;

            switch (launchType)
            {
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
        // dirUp becomes perpendicular to dir, so the vertical curve pushes across the flight line
        // rather than along it.
        Vector3.OrthoNormalize(ref dir, ref dirUp);
        // Speed is interpolated by the hold amount, then scaled by the launcher. With the
        // defaults, amount 0 gives 25, amount 0.5 gives 20 and amount 1 gives 15, each times
        // GetSpeedFactor.
        launchSpeed = (minlaunchSpeed + (maxlaunchSpeed - minlaunchSpeed) * amount) * launcher.GetSpeedFactor();
        verticallaunchSpeed = (minVerticallaunchSpeed + (maxVerticallaunchSpeed - minVerticallaunchSpeed) * amount) * launcher.GetSpeedFactor();
        explodesOnContactWithEnemy = launcher.specialActivated1;
        explodesOnContact = launcher.specialActivated3;
        damage += launcher.GetDamageBoost();
        
        
        trail.StartTrail();
        gameObject.AddComponent<Rigidbody>();
        RigidBody.useGravity = false;
        RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        RigidBody.AddRelativeTorque(new Vector3(0, rotationSpeed, 0));
        RigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }


    private void FixedUpdate()
    {
        if (inLaunch)
        {
            switch (typeOfLaunch)
            {
                case 0:
                    // Velocity is rebuilt every step from the curves at normalized time
                    // timer/launchTime. For example, timer 1 with launchTime 2 samples both curves
                    // at 0.5.
                    Vector3 tempV = dirUp * groundVerticalCurveSoft.Evaluate(timer / launchTime) * verticallaunchSpeed
                    + dir * groundHorizontalCurveSoft.Evaluate(timer / launchTime) * launchSpeed;
                    RigidBody.velocity = tempV;

                    break;
                case 1:
                    Vector3 tempV2 = dirUp * groundVerticalCurveHard.Evaluate(timer / launchTime) * verticallaunchSpeed
                    + dir * groundHorizontalCurveHard.Evaluate(timer / launchTime) * launchSpeed;
                    RigidBody.velocity = tempV2;

                    break;
                case 2:
                    RigidBody.velocity = dir * launchSpeed;

                    break;
                case 3:
                    RigidBody.velocity = dir * launchSpeed;

                    break;
            }
            timer += Time.deltaTime;
            shotCollider.enabled = true;

            // The fuse: after launchTime seconds the grenade explodes even if it hit nothing.
            if (timer > launchTime)
            {
                Explode();
            }
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (inLaunch)
        {
            Enemy_CharacterController target = CombatSystem.GetEnemyController(col.collider);

            // Because && binds tighter than ||, type 2 explodes on any contact, including the
            // player. Other types explode on an enemy only when explodesOnContactWithEnemy is set.
            if(target != null && explodesOnContactWithEnemy || typeOfLaunch == 2)
            {
                Explode();
            }
            else if(!col.collider.gameObject.GetComponent<Player_CharacterController>() && explodesOnContact)
            {
                Explode();
            }
            else if(!col.collider.gameObject.GetComponent<Player_CharacterController>())
            {
                // Bounce: the contact normal is flattened to the horizontal and dir is reflected
                // about it. A floor normal flattens to zero and a missed linecast returns zero,
                // and in both cases Reflect leaves dir unchanged. Each bounce also takes 0.3 s off
                // the remaining fuse.
                Vector3 contNormal = ContactNormal(col.contacts[0].point, transform.position);
                contNormal -= Vector3.Project(contNormal, Vector3.up);
                contNormal.Normalize();
                Vector3 reflectDir = Vector3.Reflect(dir, contNormal);
                reflectDir.Normalize();
                dir = reflectDir;
                timer += 0.3f;
            }
            
        }
        
    }

    protected Vector3 ContactNormal(Vector3 point, Vector3 from)
    {
        RaycastHit hit;
        Vector3 start = from;
        Vector3 end = point - start;

        Vector3 normalOffset = point - start;
        normalOffset.Normalize();
        normalOffset = normalOffset * 0.05f;

        end += normalOffset + start;

        if (Physics.Linecast(start, end, out hit))
        {
            return hit.normal;
        }
        
        return Vector3.zero;
    }

    protected virtual void Explode()
    {
        // Destroy is deferred, so a second contact in the same step must not explode it again.
        inLaunch = false;
        // Particles are detached so they survive the Destroy below. DoExplosion handles the
        // damage, while the overlap sphere over the same radius and layers is used only for
        // modifiers.
        explosionParticles.transform.parent = null;
        
        explosionParticles.Simulate(0.0005f, true);
        explosionParticles.Play();
        CombatSystem.DoExplosion(transform.position, explosionRadious, damage, strength, type, explosionLayers, 0.25f, true);
        Collider[] colls = Physics.OverlapSphere(transform.position, explosionRadious, (int)explosionLayers);
        Level_Controller.ShakeCam(0.25f, transform.position);

        foreach(Collider col in colls)
        {

            // A player modifier is spawned at half the capsule height above the player's position
            // and parented to the player. One is added for each overlapping collider that carries
            // Player_CharacterController.
            if (col.gameObject.GetComponent<Player_CharacterController>() && playerMod)
            {
                GameObject tpM = (GameObject)Instantiate(playerMod, Level_Controller.player.transform.position
                    + Level_Controller.player.transform.up * Level_Controller.player.CapCollider.height / 2, Quaternion.identity);
                tpM.transform.parent = Level_Controller.player.transform;
                Level_Controller.player.AddModifier(tpM.GetComponent<Player_Modifier>());
            }

            Enemy_CharacterController target = CombatSystem.GetEnemyController(col);

            if (target && enemyMod)
            {

                GameObject tpM = (GameObject)Instantiate(enemyMod, target.transform.position, Quaternion.identity);
                tpM.transform.parent = target.transform;
                target.AddModifier(tpM.GetComponent<Enemy_Modifier>());
            }
        }

        Destroy(gameObject);
    }

    
}
