/*
 * Destructible laser carrier with a death and revive cycle. Hit flashes, shakes the camera, spawns
 * impact particles and subtracts damage, calling Kill at zero or below. Kill hides the model,
 * disables the collider and laser, and deactivates the object. Revive reactivates it at once, but
 * collider, model and full health return only after reviveTime seconds in Update. Reviving reports
 * that window.
 */
using UnityEngine;

public class Quassy_Option : Movable_Element
{
    public bool isLive = true;
    public int MaxHealth = 10;
    private int health = 1;

    public float highlightTime = .4f;
    protected bool highlighting;
    protected float highlightTimer;

    private bool active = false;
    public RemoteControlledLaser laser;
    public ParticleSystem chargeParticles;

    private bool reviving = false;
    public GameObject model;
    public Pool.ParticlePool deathParticlesPool;
    public Pool.ParticlePool reviveParticlesPool;
    private float reviveTimer = 0;
    public float reviveTime = 2;

    private void OnEnable()
    {
        // Hands this object's capsule collider to the Enemy_CharacterController on the same object
        // each time it is enabled.
        GetComponent<Enemy_CharacterController>().CapCollider = GetComponent<CapsuleCollider>();
    }

    public void Activate()
    {
        // The active flag means repeated calls each frame start the laser and charge particles
        // only once.
        if (!active)
        {
            active = true;

            laser.Activate(null);
            chargeParticles.Play();
        }
    }

    public void DeActivate()
    {
        if (active)
        {
            active = false;

            laser.Deactivate(null);
        }
    }

    public override void Hit(Vector3 position, int damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type)
    {
        highlighting = true;
        Level_Controller.ShakeCam(shake, transform.position);

        if (particles)
        {
            GameObject p = Instantiate(particles) as GameObject;
            p.SetActive(true);
            if (!fixedParticles)
            {
                // Loose particles appear halfway between the option's center and the hit point.
                p.transform.position = transform.position + (position - transform.position) / 2;
            }
            else
            {
                p.transform.position = transform.position;
                p.transform.rotation = transform.rotation;
            }

            ParticleSystem ps = p.GetComponent<ParticleSystem>();
            ps.Simulate(.0005f, true);
            ps.Play();
        }

        health -= damage;

        if(health <= 0)
        {
            Kill();
        }
    }

    public bool Reviving
    {
        get
        {
            return reviving;
        }
    }

    public void Revive()
    {
        gameObject.SetActive(true);

        reviving = true;
        isLive = true;
        reviveTimer = 0;

        reviveParticlesPool.Play(transform.position, transform.rotation);
    }

    public void Kill()
    {
        isLive = false;
        GetComponent<Collider>().enabled = false;
        model.SetActive(false);
        DeActivate();
        deathParticlesPool.Play(transform.position, transform.rotation);

        gameObject.SetActive(false);
    }
    
    // Use this for initialization
    void Start()
    {
        // Detaching lets the option move in world space independently of its original parent;
        // health stays at 1 until this runs.
        transform.parent = null;
        health = MaxHealth;
    }

    // Update is called once per frame
    void Update()
    {
        if (reviving)
        {
            reviveTimer += Time.deltaTime;

            // Revival completes on the first frame after reviveTimer passes reviveTime, 2 seconds
            // by default.
            if(reviveTimer > reviveTime)
            {
                reviving = false;
                health = MaxHealth;
                GetComponent<Collider>().enabled = true;
                model.SetActive(true);
            }
        }
    }
}
