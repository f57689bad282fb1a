using Pool;
using UnityEngine;

/// <summary>
/// A homing missile shot by an enemy. It flies along its forward at horizontalSpeed, turning
/// toward its target (the player unless told otherwise) by at most turnRate radians a second, and
/// explodes when it touches anything solid but an enemy or another shot, when it comes within half
/// its blast of its target, or when lifeTime has passed. The blast hurts the player within
/// explosionSize; then the missile goes back to its pool, or is destroyed when no pool lent it.
/// </summary>
public class Lifter_MissilePad_Missile : Enemy_Shot
{
    public Transform target;
    public float turnRate = 2f;
    public float horizontalSpeed = 10f;
    public float lifeTime = 6f;

    /// <summary>
    /// Seconds in flight; the missile explodes once it passes lifeTime.
    /// </summary>
    [HideInInspector]
    public float time;

    public float explosionSize = 2f;
    public int attack_Damage = 1;
    public CombatSystem.Hit_Strength attack_Strength = CombatSystem.Hit_Strength.MEDIUM;
    public CombatSystem.Damage_Type attack_Type = CombatSystem.Damage_Type.PHYSICAL;
    public LayerMask explosionLayers = ~0;
    public ParticlePool explosionParticles;

    bool exploded;
    bool started;

    void OnEnable()
    {
        time = 0f;
        exploded = false;
        started = false;
        target = Level_Controller.targetPos;
    }

    void FixedUpdate()
    {
        if (exploded)
        {
            return;
        }
        Rigidbody body = GetComponent<Rigidbody>();

        // The first step takes the heading the launcher gave the missile's velocity.
        if (!started)
        {
            started = true;
            if (body && body.velocity.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.LookRotation(body.velocity, transform.up);
            }
        }

        time += Time.deltaTime;
        if (time > lifeTime)
        {
            Blow();
            return;
        }

        if (target)
        {
            Vector3 toTarget = target.position - transform.position;
            if (toTarget.magnitude < explosionSize / 2f)
            {
                Blow();
                return;
            }
            Vector3 heading = Vector3.RotateTowards(transform.forward, toTarget, turnRate * Time.deltaTime, 0f);
            transform.rotation = Quaternion.LookRotation(heading, transform.up);
        }

        if (body && !body.isKinematic)
        {
            body.velocity = transform.forward * horizontalSpeed;
        }
        else
        {
            transform.position += transform.forward * horizontalSpeed * Time.deltaTime;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Touch(collision.collider);
    }

    void OnTriggerEnter(Collider other)
    {
        Touch(other);
    }

    void Touch(Collider other)
    {
        if (exploded || other.isTrigger || CombatSystem.GetEnemyController(other) || other.GetComponentInParent<Enemy_Shot>())
        {
            return;
        }
        Blow();
    }

    void Blow()
    {
        if (exploded)
        {
            return;
        }
        exploded = true;
        Explode();
    }

    /// <summary>
    /// The blast: the player within explosionSize is hurt, the camera shakes, the explosion is
    /// shown and heard, and the missile is put away.
    /// </summary>
    protected virtual void Explode()
    {
        Vector3 position = transform.position;
        foreach (Collider coll in Physics.OverlapSphere(position, explosionSize, explosionLayers))
        {
            Player_CharacterController player = coll.GetComponent<Player_CharacterController>();
            if (player)
            {
                CombatSystem.DoPlayerDamage(player, attack_Damage, attack_Strength, attack_Type, position, true);
                break;
            }
        }
        Level_Controller.ShakeCam(0.5f, position);
        MainAudioController.PlaySound(attack_Type == CombatSystem.Damage_Type.ELECTRICITY ? Audio.SoundType.ElectricExplosion : Audio.SoundType.NormalExplosion, position);
        if (explosionParticles)
        {
            explosionParticles.Play(position);
        }

        Rigidbody body = GetComponent<Rigidbody>();
        if (body && !body.isKinematic)
        {
            body.velocity = Vector3.zero;
        }
        PooledObject pooled = GetComponent<PooledObject>();
        if (pooled)
        {
            pooled.Dispose();
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
