/*
 * Flies a cannon shell from its spawn point toward a target point and explodes once. Start works
 * out how long the horizontal flight takes and builds two unit vectors, one toward the target and
 * one perpendicular to it. Each physics step sets velocity from them, with the perpendicular part
 * scaled by verticalCurve over the normalized flight time. The shell explodes when that time is
 * up, through CombatSystem.DoExplosion, or on its first collision, where it damages players and
 * enemies in range itself. damageDone makes only the first of these count and then holds the shell
 * still.
 */
using System.Collections.Generic;
using UnityEngine;

public class Carronade_Cannon_Shot : MonoBehaviour
{

    public Vector3 target;
    public float explosionSize = 2f;
    public int dm = 1;
    public ParticleSystem explosionParticles;
    private bool damageDone;
    public LayerMask explosionLayers;
    public CombatSystem.Hit_Strength attack_Strength;
    public CombatSystem.Damage_Type attack_Type;

    public AnimationCurve verticalCurve;
    public float verticalSpeed;
    public float horizontalSpeed;

    public Vector3 directionVector;
    public Vector3 verticalVector;


    public float curveDuration;
    float currentTime;
    float minDist = 0.01f;

    Rigidbody rigidBody;
    Rigidbody RigidBody
    {
        get
        {
            if (rigidBody == null)
            {
                rigidBody = GetComponent<Rigidbody>();
            }
            return rigidBody;
        }
    }


    // Use this for initialization
    void Start()
    {
        // Flight time is the straight-line distance over horizontal speed; for example, 8 units at
        // speed 10 gives 0.8 seconds.
        curveDuration = Vector3.Distance(transform.position, target) / horizontalSpeed;
        currentTime = 0;
        directionVector = target- transform.position;
        directionVector.Normalize();


        // Removes the part of verticalVector along the flight direction so the arc offset is
        // perpendicular to it. If the two are parallel, the result is zero and the shell flies
        // straight.
        verticalVector -= Vector3.Project(verticalVector, directionVector);
        verticalVector.Normalize();
    }

    void FixedUpdate()
    {
        currentTime += Time.deltaTime;


        // The curve input is clamped to 1, so after the flight time the curve's last value is
        // used.
        float heightFactor = verticalCurve.Evaluate( Mathf.Min( 1, currentTime / curveDuration));

        if (!damageDone)
        {
            RigidBody.velocity = directionVector * horizontalSpeed + verticalVector
                    * heightFactor * verticalSpeed;
        }
        else
        {
            RigidBody.velocity = Vector3.zero;
        }

        if (currentTime > curveDuration && !damageDone)
        {
            GetComponent<ParticleSystem>().Stop();
            // The explosion particles are detached from the shell before being restarted with
            // Simulate and played.
            explosionParticles.transform.parent = null;
            explosionParticles.Simulate(0.0005f, true);
            explosionParticles.Play();
            damageDone = true;
            
            CombatSystem.DoExplosion(transform.position, explosionSize, dm, attack_Strength, attack_Type, explosionLayers, 0.25f);
        }

    }

    void OnCollisionEnter(Collision collision)
    {
        if (!damageDone)
        {
            GetComponent<ParticleSystem>().Stop();
            explosionParticles.transform.parent = null;
            explosionParticles.Simulate(0.0005f, true);
            explosionParticles.Play();
            damageDone = true;

            Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionSize, explosionLayers);
            Level_Controller.ShakeCam(0.25f, transform.position);
            // An enemy may have several colliders inside the sphere; the set lets each enemy take
            // damage once. Hit points are the midpoint between the shell and the collider.
            HashSet<Enemy_CharacterController> enemiesHit = new HashSet<Enemy_CharacterController>();
            foreach (Collider hitCollider in hitColliders)
            {
                Player_CharacterController player_Controller = hitCollider.GetComponent<Player_CharacterController>();
                if (player_Controller)
                {
                    CombatSystem.DoPlayerDamage(player_Controller, dm, attack_Strength, attack_Type, transform.position + (hitCollider.gameObject.transform.position - transform.position) / 2);
                }
                Enemy_CharacterController enemy_Controller = CombatSystem.GetEnemyController(hitCollider);
                if (enemy_Controller && enemiesHit.Add(enemy_Controller))
                {
                    CombatSystem.DoEnemyDamageWithPause(enemy_Controller, dm, attack_Strength, attack_Type, hitCollider.gameObject.transform.position - transform.position, 
                        transform.position + (hitCollider.gameObject.transform.position - transform.position) / 2, true);
                }
            }

        }
    }
}
