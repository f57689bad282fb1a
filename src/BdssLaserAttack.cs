/*
 * Player attack that fires a laser from the head part along the player's forward direction, cut
 * short by scenery, and damages the enemy a sphere sweep along the beam hits first. CheckSet must
 * run before SetAttack because it fetches the head that SetAttack reads for width and warmup and
 * whose timer it resets. Each movement update recasts the beam, but drawing and damage only happen
 * inside a window of the attack's duration.
 */
using UnityEngine;
using System.Collections.Generic;

public class BdssLaserAttack : CharacterAttackState {
    private BdssHead head;
    public float maxLaserReach = 100f;
    public Vector2 laserThresholds;
    public int laserDamage = 1;
    public LayerMask sceneryLayers;
    public LayerMask damageLayers;
    public CombatSystem.Hit_Strength laserStrength;
    public CombatSystem.Damage_Type laserType;
    /// <summary>
    /// Time of the last damage per enemy; replaced with an empty map at each attack start.
    /// </summary>
    private System.Collections.Generic.Dictionary<Enemy_CharacterController, float> enemiesLastHit = new System.Collections.Generic.Dictionary<Enemy_CharacterController, float>();
    public float enemyImpactTime = 0.25f;
    private float lastEnemyHitsCleanup;

    public LineRenderer laser;
    private float laserSize = 1f;
    private float minWidth = 0.3f;
    private float maxWidth = 0.5f;
    public Color startColor = Color.red;
    public Color endColor = Color.white;
    public AnimationCurve randomDistribution = new AnimationCurve (new Keyframe[] {
        new Keyframe(0,0),
        new Keyframe(1,1),
    });
    public float laserPeriod = 0.2f;

    private float laserRefreshTime;

    public override bool CheckSet () {
        if (null == head) {
            head = GetComponent<BdssHead> ();
        }
        return head.CanAttack () && base.CheckSet ();
    }

    public override void SetAttack () {
        laserSize = head.radious;
        // Warmup becomes the start of the active window as a fraction of duration; the end stays
        // at laserThresholds.y.
        laserThresholds.x = head.warmup;
        head.ResetTimer ();
        enemiesLastHit = new Dictionary<Enemy_CharacterController, float>();
        // Using the same point for both ends collapses the beam, so nothing shows until the window
        // opens.
        PaintLaser (transform.position, transform.position);
        // Width later varies between 90% and 100% of the head's radious; for radious 2 that is 1.8
        // to 2.
        minWidth = laserSize * 0.9f;
        maxWidth = laserSize;
    }

    public override void EndAttack () {
        PaintLaser (transform.position, transform.position);
    }

    public override void UpdateMovement () {
        base.UpdateMovement ();
        Vector3 laserDir = Level_Controller.player.transform.forward;
        Vector3 laserOrigin = head.part_head.transform.position;
        Vector3 laserEnd;

        RaycastHit hit;
        if (Physics.Raycast (laserOrigin, laserDir, out hit, maxLaserReach, sceneryLayers)) {
            laserEnd = hit.point;
        } else {
            laserEnd = laserOrigin + laserDir * maxLaserReach;
        }

        // For duration 1, warmup 0.2 and y 0.9, the beam shows and deals damage after 0.2 s and
        // before 0.9 s.
        if (currentTimeInOperation / (float) duration > laserThresholds.x && currentTimeInOperation / (float) duration < laserThresholds.y) {
            PaintLaser (laserOrigin, laserEnd);
            CheckLaser (laserOrigin, laserEnd, laserDir);
        }
    }

    private void CheckLaser(Vector3 origin, Vector3 end, Vector3 dir)
    {
        // Every five impact periods, 1.25 s at the default 0.25, entries older than one period are
        // dropped so the map does not keep every enemy ever hit.
        if (Time.time > lastEnemyHitsCleanup + enemyImpactTime * 5f)
        {
            lastEnemyHitsCleanup = Time.time;
            HashSet<Enemy_CharacterController> toRemove = new HashSet<Enemy_CharacterController>();
            foreach (KeyValuePair<Enemy_CharacterController, float> pair in enemiesLastHit)
            {
                if (pair.Value + enemyImpactTime < Time.time)
                {
                    toRemove.Add(pair.Key);
                }
            }
            foreach (Enemy_CharacterController key in toRemove)
            {
                enemiesLastHit.Remove(key);
            }
        }
        RaycastHit hit;
        // The sweep starts one radius behind the origin and travels the beam's length, so it ends
        // one radius short of the end point; only the first hit counts.
        if (Physics.SphereCast(origin - dir * laserSize, laserSize, dir, out hit, (origin - end).magnitude, damageLayers))
        {
            Enemy_CharacterController enemy = CombatSystem.GetEnemyController(hit.collider);
            if ((bool)enemy)
            {
                bool shouldDamage = false;
                if (!enemiesLastHit.ContainsKey(enemy))
                {
                    enemiesLastHit.Add(enemy, Time.time);
                    shouldDamage = true;
                }
                else
                {
                    float lastTime = enemiesLastHit[enemy];
                    // Repeat hits on the same enemy inside enemyImpactTime are ignored; at 0.25 s
                    // an enemy takes at most four hits in a second.
                    if (Time.time - lastTime > enemyImpactTime)
                    {
                        enemiesLastHit[enemy] = Time.time;
                        shouldDamage = true;
                    }
                }
                if (shouldDamage)
                {
                    Vector3 dirNormalized = (hit.point - base.transform.position).normalized;
                    CombatSystem.DoEnemyDamageWithoutPause(enemy, laserDamage, laserStrength, laserType, dirNormalized, hit.point);
                }
            }
        }
    }

    private void PaintLaser (Vector3 origin, Vector3 endPoint) {
        laser.SetPosition (0, origin);
        laser.SetPosition (1, endPoint);
        // Positions update every call, but width and colours are rerolled only once per
        // laserPeriod.
        if (laserRefreshTime < Time.time) {
            laserRefreshTime = Time.time + laserPeriod;

            float random = Random.value;
            // With the default linear curve a roll of 0.3 puts the width 30% of the way from
            // minWidth to maxWidth.
            float randomDis = randomDistribution.Evaluate(random);

            float width = Mathf.Lerp(minWidth, maxWidth, randomDis);

            laser.SetWidth (width, width);
            // The same roll decides which end of the gradient leans toward startColor.
            if (random < 0.5f) {
                laser.SetColors (Color.Lerp (startColor, endColor, randomDis), Color.Lerp (endColor, startColor, randomDis));
            } else {
                laser.SetColors (Color.Lerp (endColor, startColor, randomDis), Color.Lerp (startColor, endColor, randomDis));
            }
        }
    }
}
