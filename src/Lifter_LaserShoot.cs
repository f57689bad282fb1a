/*
 * Charges and fires a laser at the level's target while its enemy is alive. FixedUpdate starts a
 * charge when the target is in a narrow sight cone, on camera, unblocked and in range, and the
 * Combat_Director allows an attack. It fires once after chargeTime and slows the turret pointers
 * while firing. After a further shootTime it stops the laser and restores their speeds. Update
 * places and scales the aim marker from the same chargeTimer, using the LineRenderer fetched when
 * a charge starts.
 */
using UnityEngine;
using UnExt;

public class Lifter_LaserShoot : MonoBehaviour
{

    public Transform target;
    public EnemyPart part;

    public ParticleSystem chargeParticles;
    public LayerMask shotBlockingLayers;

    public int maxDistance;
    float chargeTimer = 0;
    bool charging;

    public Lifter_TurretPointer[] pointers;
    float[] pointerSpeeds;
    bool shot = false;

    public RemoteControlledLaser laser;

    public float chargeTime = 1f;
    public float limitedRotation = 25f;
    public float unChargeFactor = 10f;
    public float shootTime = 5f;

    public float sightsAngle = 1f;

    public Transform laserMarker;

    public AnimationCurve markerCurve;

    public float laserscale = 20;


    // Use this for initialization
    void Start()
    {


        // The original pointer speeds are cached so they can be restored after each shot lowers
        // them to limitedRotation.
        pointerSpeeds = new float[pointers.Length];

        for (int i = 0; i < pointers.Length; i++)
        {
            pointerSpeeds[i] = pointers[i].rotationSpeed;
        }
    }

    float distInt = 5f;

    // Update is called once per frame
    void Update()
    {
        if (laserMarker != null && laserMarker.gameObject.activeSelf)
        {
            Vector3 targetpos = target.position;

            RaycastHit rh;
            // If a blocking layer lies between turret and target, the marker's aim point is pulled
            // back from the hit by one parent-scale unit along the shot direction.
            if (Physics.Raycast(transform.position, (target.position - transform.position).normalized, out rh, Vector3.Distance(transform.position, target.position),shotBlockingLayers ))
            {
                targetpos =rh.point- (target.position - transform.position).normalized* laserMarker.parent.lossyScale.x;
            }

            // The distance is expressed in the marker parent's local units, so it can be used
            // directly as localPosition.z.
            float dist = Vector3.Distance(laserMarker.parent.transform.position, targetpos)/laserMarker.parent.lossyScale.x;


            // Eases the marker toward that distance at distInt per second instead of jumping.
            laserMarker.localPosition = new Vector3(0,0, Mathf.Lerp(laserMarker.localPosition.z,dist, Time.deltaTime * distInt));

            // The line's third point follows the marker but is capped at 3 local units.
            if (dist<3)
            {
                markerLine.SetPosition(2, Vector3.left *dist);
            }
            else
            {
                markerLine.SetPosition(2, Vector3.left * 3);
            }

            // The curve input runs from 0 at charge start to 1 when firing ends; at defaults, 3 of
            // 6 seconds gives 0.5.
            float markervalue = markerCurve.Evaluate(chargeTimer / (chargeTime + shootTime));


            laserMarker.localScale = new Vector3(markervalue, markervalue, markervalue)* laserscale;
        }
    }

    LineRenderer markerLine;

    void FixedUpdate()
    {
        if (part.enemy && part.enemy.currentHealth > 0)
        {
            laser.enemyToIgnore = part.enemy;

            target = Level_Controller.targetPos;

            // The aim point is one up-unit above target.position, and chargeTimer ≤ 0 means the
            // cooldown after the last shot has run out.
            if (Vector3.Angle(
                target.position + target.up -
                transform.position,
                transform.forward
                ) < sightsAngle
                && chargeTimer <= 0 && part.enemy.isInCamera() && !Physics.Linecast(chargeParticles.transform.position, target.position + target.up, shotBlockingLayers)
                && Combat_Director.CanBeginAttack() && !charging)
            {
                // A maxDistance of 0 means no range limit; otherwise squared distances are
                // compared, so 20 gives a limit of 400.
                if (maxDistance == 0 || target.position.sqrDistance(transform.position) < maxDistance * maxDistance)
                {

                    // Reserves the attack for the charge time plus half a second.
                    Combat_Director.AttackBegan(chargeTime + 0.5f);

                    charging = true;
                    chargeParticles.Simulate(0.0005f);
                    chargeParticles.Play();

                    if (laserMarker != null && target)
                    {
                        float markervalue = markerCurve.Evaluate(0);
                        laserMarker.localScale = new Vector3(markervalue, markervalue, markervalue) * laserscale;
                        laserMarker.gameObject.SetActive(true);
                        markerLine = laserMarker.GetComponent<LineRenderer>();
                    }
                }
            }

            if (!charging)
            {
                shot = false;
                // This is the cooldown: after a shot chargeTimer is set to chargeTime and drains
                // unChargeFactor times slower than it charged, so defaults give 1 / (1/10) = 10
                // seconds at speedFactor 1.
                chargeTimer -= Time.deltaTime  * part.enemy.speedFactor/ unChargeFactor;

                if (chargeTimer < 0)
                {
                    chargeTimer = 0;
                }
            }
            else
            {
                // While charging, the enemy's current state cannot be interrupted and its
                // operation time is held at 0 on every tick.
                part.enemy.currentState.canInterrupt = false;

                part.enemy.currentState.currentTimeInOperation = 0;


                chargeTimer += Time.deltaTime* part.enemy.speedFactor;
                if (chargeTimer > chargeTime)
                {

                    // The shot flag makes the laser activate once per charge; it is cleared only
                    // while not charging.
                    if (!shot)
                    {
                        shot = true;
                        laser.Activate(target.gameObject);
                    }


                    for (int i = 0; i < pointers.Length; i++)
                    {
                        pointers[i].rotationSpeed = limitedRotation;
                    }
                    // At defaults the laser runs from 1 s to 6 s of chargeTimer before it shuts
                    // off.
                    if (chargeTimer > chargeTime + shootTime)
                    {
                        laser.Deactivate(target.gameObject);

                        if(laserMarker!=null)
                        laserMarker.gameObject.SetActive(false);
                        charging = false;
                        // Starting the cooldown from chargeTime rather than 0 blocks an immediate
                        // recharge.
                        chargeTimer = chargeTime;
                        for (int i = 0; i < pointers.Length; i++)
                        {
                            pointers[i].rotationSpeed = pointerSpeeds[i];
                        }
                    }
                }

            }
        }
        else
        {
            // Once health is 0 or below, the laser is switched off and the marker hidden on every
            // tick for as long as the enemy object still exists.
            if (part.enemy)
            {
                laser.Deactivate(target.gameObject);

                if(laserMarker != null && laserMarker.gameObject.activeSelf)
                laserMarker.gameObject.SetActive(false);
            }
        }
    }
}
