/*
 * Runs a lock-on camera state that, during a camera hold (DoCameraHold, called each frame),
 * gathers enemies as missile targets and, on release (DoCameraHoldRelease), hands one target per
 * acquired entry to RocketHead_FireState. Each hold frame drops targets that died, went out of
 * range or left the view cone. It then adds a new target every TargetAcquisitionTime seconds until
 * RocketHead_Lock_Controller's wave size is reached, and moves a temporary Median object to the
 * mean of the targets' upper bodies. While any target is held, that object replaces the camera
 * Target. FindNewTarget and RemoveTarget keep acquiredTargets and targetMarkers in step.
 */
using UnExt;
using System.Collections.Generic;
using UnityEngine;
using Camera_GUI.GUI.HUD;
using UpgradeBehaviours;

public class RocketHead_CameraState : LockingCamera_CameraState {

    /// <summary>
    /// Attack state that FireProjectiles fills with muzzles and target colliders and then sets on
    /// the player.
    /// </summary>
    public RocketHead_FireState fireState;

    /// <summary>
    /// Spawn points handed to the fire state, which cycles through them shot by shot.
    /// </summary>
    public Transform[] muzzles;

    /// <summary>
    /// Player state types during which missile targeting may run; in any other state DoCameraHold
    /// drops every target.
    /// </summary>
    [EnumFlags]
    public CharacterState.StateType missileLockStatesAllowed;

    /// <summary>
    /// Template sprite; FindNewTarget clones one per acquired entry.
    /// </summary>
    public UISprite acquiredTargetMarker;

    /// <summary>
    /// Offset used on each side when anchoring a marker, so a marker spans twice this value around
    /// the enemy's upper body.
    /// </summary>
    public int acquiredTargetSize = 25;

    /// <summary>
    /// With multitracking the same enemy can appear more than once; each entry gets its own marker
    /// and later its own projectile.
    /// </summary>
    private List<Enemy_CharacterController> acquiredTargets = new List<Enemy_CharacterController>();
         
    /// <summary>
    /// One entry per acquisition, pairing an enemy with its marker so RemoveTarget can destroy
    /// exactly the sprites for that enemy.
    /// </summary>
    private List<TargetMarker> targetMarkers = new List<TargetMarker>();

    private class TargetMarker {

        private Enemy_CharacterController enemy;
        private UISprite marker;

        public TargetMarker(Enemy_CharacterController enemy, UISprite marker) {
            this.enemy = enemy;
            this.marker = marker;
        }

        public Enemy_CharacterController Enemy {
            get { return enemy; }
        }

        public UISprite Marker {
            get { return marker; }
        }
    }

    [SerializeField]
    private RocketHead_Lock_Controller controller;

    /// <summary>
    /// preTrackingTarget holds the camera Target from before the first acquisition so it can be
    /// restored; targetsMedian exists only while acquiredTargets is non-empty.
    /// </summary>
    private Transform preTrackingTarget, targetsMedian;

    /// <summary>
    /// Seconds accumulated toward the next acquisition; reset only when FindNewTarget succeeds.
    /// </summary>
    float acquiringTargetTime;
    /// <summary>
    /// Separate from the base isLocking flag: DrawIndicator hides the base indicator while this is
    /// true.
    /// </summary>
    bool isMissileLocking;

    /// <summary>
    /// FireProjectiles copies the colliders before the list is cleared, so clearing afterwards does
    /// not empty the volley; it only fires if targets were held on the last hold frame.
    /// </summary>
    public override void DoCameraHoldRelease() {
        if (isMissileLocking) {
            FireProjectiles();
        }

        isLocking = false;
        isMissileLocking = false;
        ClearTargets();
    }

    public override void DoCameraHold() {

        CameraController cam = CameraController._instance;

        // When missiles are disabled only the missile flag is cleared; isLocking and any held
        // targets stay as they are.
        if (controller.MissilesEnabled) {
            if (!FlagsHelper.IsSet(missileLockStatesAllowed, Level_Controller.player.currentState.stateType)) {
                isLocking = false;
                isMissileLocking = false;

                ClearTargets();
            } else {

                // Pruning runs before the count check so a slot freed by a dead or distant target
                // can be refilled in the same frame.
                EvaluateAcquiredTargets(cam);

                if (acquiredTargets.Count < controller.MissilesWaveSize) {

                    // Because the timer is reset only on success, once it passes the threshold a
                    // search runs every frame until an enemy is found; e.g. with 0.5 s and a wave
                    // size of 3, targets are added about every half second until 3 are held.
                    acquiringTargetTime += Time.deltaTime;

                    if (acquiringTargetTime > controller.TargetAcquisitionTime) {
                        //keep bs idlxdf resetting timer when no target found..
                        if (FindNewTarget(cam)) {
                            acquiringTargetTime = 0f;
                        }
                    }

                }

                if (acquiredTargets.Count > 0) {
                    isLocking = true;
                    isMissileLocking = true;

                    // After the loop i equals the count, so this is the mean: targets at x=0 and
                    // x=4 put the Median object at x=2.
                    Vector3 pos = acquiredTargets[0].position_upperBody.position;

                    int i = 1;
                    for (; i < acquiredTargets.Count; i++) {
                        pos += acquiredTargets[i].position_upperBody.position;
                    }

                    pos /= i;
                    targetsMedian.position = pos;

                } else {
                    isLocking = false;
                    isMissileLocking = false;
                }
            }
        } else {
            isMissileLocking = false;
        }
    }

    private void EvaluateAcquiredTargets(CameraController cam) {
        // Holds the squared range so the comparison below avoids a square root.
        float maxTrackingDistance = controller.MaxTrackingDistance * controller.MaxTrackingDistance;

        // The index advances only when nothing was removed, since RemoveTarget deletes every copy
        // of that enemy and shifts later entries down.
        for (int i = 0; i < acquiredTargets.Count;) {
            Enemy_CharacterController enemy = acquiredTargets[i];

            // The drop cone uses half of MaxAcquiredDegrees, which by default (180) is wider than
            // the 120 used for picking, so a held target may drift further off-view before it is
            // dropped.
            if (enemy.currentHealth == 0
                || enemy.transform.position.sqrDistance(Level_Controller.player.transform.position) > maxTrackingDistance
                || Mathf.Abs(cam.transform.AngleZX(enemy.transform.position)) > controller.MaxAcquiredDegrees / 2) {
                RemoveTarget(enemy);
            } else {
                i++;
            }
        }
    }

    private bool FindNewTarget(CameraController cam) {
        // Candidates are live enemies in a MaxTrackingDistance sphere around this object, within
        // half of MaxAcquisitionDegrees, keyed by the absolute AngleZX result.
        var enemies = Physics.OverlapSphere(transform.position, controller.MaxTrackingDistance, Level_Controller.player.enemy_LayerMask);

        SortedList<float, Enemy_CharacterController> candidates = new SortedList<float, Enemy_CharacterController>();
        for (int i = 0; i < enemies.Length; i++) {
            var col = enemies[i];

            var enemy = col.GetComponent<Enemy_CharacterController>();
            if (enemy != null && enemy.currentHealth > 0) {
                float angle = Mathf.Abs(cam.transform.AngleZX(enemy.transform.position));

                if (angle < controller.MaxAcquisitionDegrees / 2) {
                    float clippedAngle = angle;

                    // SortedList rejects duplicate keys, so an equal angle is nudged randomly by
                    // up to 0.2 until the key is free; the nudge only affects ordering.
                    while (candidates.ContainsKey(clippedAngle)) {
                        clippedAngle = angle + Random.Range(-0.2f, 0.2f);
                    }

                    candidates.Add(clippedAngle, enemy);
                }
            }
        }

        Enemy_CharacterController target = null;
        // The loop never breaks, so target ends as the not-yet-acquired candidate with the largest
        // key.
        foreach (KeyValuePair<float, Enemy_CharacterController> kvp in candidates) {
            if (!acquiredTargets.Contains(kvp.Value))
                target = kvp.Value;
        }

        // With no fresh enemy, re-picks a held enemy with the fewest entries, earliest index on
        // ties; e.g. [A, A, B] picks B, giving B a second entry.
        if (controller.Multitracking && target == null && acquiredTargets.Count > 0) {
            int lowestEnemyCounter = -1, lowestEnemyCount = int.MaxValue;
            for (int i = 0; i < acquiredTargets.Count; i++) {
                int enemyCount = 0;

                Enemy_CharacterController enemy = acquiredTargets[i];
                for (int j = 0; j < acquiredTargets.Count; j++) {
                    if (acquiredTargets[j] == enemy)
                        enemyCount++;
                }

                if (enemyCount < lowestEnemyCount) {
                    lowestEnemyCount = enemyCount;
                    lowestEnemyCounter = i;
                }
            }

            if (lowestEnemyCounter != -1) {
                target = acquiredTargets[lowestEnemyCounter];
            }
        }

        if (target != null) {
            acquiredTargets.Add(target);
            // Every acquisition, including a repeat of the same enemy, gets its own marker
            // anchored to the upper body.
            UISprite marker = (UISprite)UISprite.Instantiate(acquiredTargetMarker);
            ParentMarker(target.position_upperBody.gameObject, marker);
            targetMarkers.Add(new TargetMarker(target, marker));

            // First target: creates Median, swaps it in as the camera Target and hides the base
            // indicator; RemoveTarget undoes this when the list empties.
            if (acquiredTargets.Count == 1) {
                targetsMedian = new GameObject { name = "Median" }.transform;
                targetsMedian.position = target.transform.position;
                preTrackingTarget = Target;
                Target = targetsMedian;
                RemoveIndicator();
            }

            return true;
        } else
            return false;
    }

    private void ParentMarker(GameObject target, UIWidget widget) {
        widget.SetAnchor(target.gameObject,
            -acquiredTargetSize, -acquiredTargetSize, acquiredTargetSize, acquiredTargetSize);
    }

    /// <summary>
    /// Removes all copies of the enemy and all its markers; when the list becomes empty, Median is
    /// destroyed and the saved camera Target restored.
    /// </summary>
    private void RemoveTarget(Enemy_CharacterController enemy) {
        for (int i = 0; i < acquiredTargets.Count;) {
            if (acquiredTargets[i] == enemy) {
                acquiredTargets.RemoveAt(i);
            } else {
                i++;
            }
        }

        for (int i = 0; i < targetMarkers.Count;) {
            if (targetMarkers[i].Enemy == enemy) {
                UISprite.Destroy(targetMarkers[i].Marker.gameObject);
                targetMarkers.RemoveAt(i);
            } else {
                i++;
            }
        }

        if (acquiredTargets.Count == 0) {
            GameObject.Destroy(targetsMedian.gameObject);
            Target = preTrackingTarget;
        }
    }

    public void ClearTargets() {
        isMissileLocking = false;

        // Removes from the front until empty, so Median teardown happens once at the end; with an
        // empty list nothing else is touched.
        while (acquiredTargets.Count > 0) {
            RemoveTarget(acquiredTargets[0]);
        }
    }

    protected override void DrawIndicator() {
        // The base lock indicator shows only for a plain lock; while missile targets are held it
        // is removed and the per-target markers are shown instead.
        if (isLocking && !isMissileLocking) {
            base.DrawIndicator();
        } else {
            RemoveIndicator();
        }
    }

    private void FireProjectiles() {
        // One collider per acquired entry, so a repeated enemy receives several projectiles.
        Collider[] targets = new Collider[acquiredTargets.Count];
        for (int i = 0; i < acquiredTargets.Count; i++) {
            targets[i] = acquiredTargets[i].GetComponent<Collider>();
        }

        // Origins must be set before Targets, because the Targets setter resets NextTarget, whose
        // setter indexes the origins.
        fireState.Origins = muzzles;
        fireState.Targets = targets;

        Level_Controller.player.SetState(fireState);
    }
}
