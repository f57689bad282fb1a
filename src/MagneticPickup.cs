/*
 * Base behaviour for collectibles that fly outward in a short burst, then home in on a player and
 * run pickup logic when close. Start sets up a gravity-free rigidbody and a trigger sphere of
 * radius distanceToMagnetism. FixedUpdate runs the burst, then calls DoStartLogic once, then moves
 * toward the player, who is set by a subclass or by trigger contact.
 */
using System;
using UnExt;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class MagneticPickup : MonoBehaviour
{
    
    private Rigidbody rigidBody;
    protected Rigidbody RigidBody {
        get {
            if (rigidBody == null) {
                rigidBody = GetComponent<Rigidbody>();
            }
            return rigidBody;
        }
    }

   
    public float acceleration;
    public float distanceToMagnetism;
    protected Player_CharacterController playerToFollow;

      
    [SerializeField]
    private float pickupDistance = 0.35f;
    
    
    public ParticleSystem pickupParticles;

    bool startedLogic;

    bool blasting = true;
    

    [SerializeField]
    private float blastRadius;
    [SerializeField]
    private float blastDuration;
    private float blastTime = 0;
    private Vector3 blastVector = Vector3.zero;

    [SerializeField]
    private float maxFollowTime = 4;
    private float followTime = 0;

    // Use this for initialization
    void Start ()
    {
        RigidBody.isKinematic = false;
        RigidBody.useGravity = false;
        RigidBody.drag = 10f;
        var collider = GetComponent<SphereCollider>();
        collider.radius = distanceToMagnetism;
        collider.isTrigger = true;
        
        gameObject.layer = LayerMask.NameToLayer("PlayerOnlyCollidable");

        // Bursts of 0.1 s or less are skipped. Up to four random directions are tried, and the
        // first whose ray of length blastRadius * blastDuration misses scenery is kept. If all
        // four hit, the last one is used anyway.
        if (blastDuration > 0.1f) {
            blasting = true;
            for (int i = 0; i < 4; i++) { //try 4 times to get a good blastVector
                blastVector = UnityEngine.Random.insideUnitSphere;
                if (!Physics.Raycast(transform.position, blastVector.normalized, blastRadius * blastDuration, LayerMaskExtensions.CreateMask(new string[] { "CollidableScenery" }))) {
                    break;
                }
            }
        }
        else {
            blasting = false;
        }
    }

    void FixedUpdate() {

        
        if(blasting) {
            blastTime += Time.deltaTime;
            float ratio = blastTime/blastDuration;
            // Speed follows |sin(pi * ratio)|: zero at the start, peaking at half the duration,
            // and back to zero at the end.
            transform.position += blastVector * Mathf.Abs(Mathf.Sin(ratio * Mathf.PI)) * blastRadius * Time.deltaTime;

            if(blastTime > blastDuration) {
                blasting = false;
                followTime = 0;
            }

            return;
        }

        if(!startedLogic) {                
                startedLogic = true;
                DoStartLogic();
        }        

        if(playerToFollow != null)
        {
            Vector3 playerHead = playerToFollow.transform.position + playerToFollow.transform.up / 2.0f;

            Vector3 direction = playerHead - transform.position; //Remember, a -> b is b - a
            
            followTime += Time.deltaTime;
            
            // The lerp factor grows with followTime, so the pickup closes in faster over time.
            // From maxFollowTime onward (4 s by default), the factor clamps to 1 and the pickup
            // lands on the head point.
            transform.position = Vector3.Lerp(transform.position, playerHead, followTime / maxFollowTime);

            // Squared distances avoid a square root: with the default 0.35, pickup fires inside
            // 0.1225.
            if(playerHead.sqrDistance(transform.position) < pickupDistance*pickupDistance) {
                DoPickup();
            }

        }
    }

    public void DoPickup()
    {
        if(pickupParticles != null)
        {
            pickupParticles.Simulate(0.0005f);
            pickupParticles.Play();
            // When picked up, this object will be destroyed
            pickupParticles.transform.parent = null;
        }
        // Pickup logic runs before the object is destroyed, while playerToFollow is still set.
        DoPickupLogic();
        Destroy(gameObject);
    }


    /// <summary>
    /// Inherited method triggered when player is within range
    /// </summary>
    public virtual void DoInRangeLogic()
    {}

    /// <summary>
    /// Inherited method triggered when pickup reached
    /// </summary>
    public virtual void DoPickupLogic()
    {}

    /// <summary>
    /// Inherited method triggered at the start of the object existing
    /// </summary>
    public virtual void DoStartLogic()
    {}

    /// <summary>
    /// Hopefully puts the target player within range.DoInRangeLogic wil be called.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        // Only overlaps while no player is followed count. If the collider has no
        // Player_CharacterController, DoInRangeLogic has still run, and the next stay tries again.
        if(playerToFollow == null)
        {
            DoInRangeLogic();
            playerToFollow = other.gameObject.GetComponent<Player_CharacterController>();
        }
    }

}
