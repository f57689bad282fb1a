/*
 * Attack state that spreads one projectile per target across part of the attack's duration, firing
 * from a rotating set of muzzles. Assigning Targets resets NextTarget, whose setter picks the next
 * muzzle and schedules the next shot time, so Origins must already be set. UpdateBehaviour fires
 * every shot whose time has passed, and EndBehaviour fires whatever remains.
 */
using UnExt;
using System;
using UnityEngine;
using UpgradeBehaviours;

public class RocketHead_FireState : CharacterAttackState {

    [SerializeField]
    private Projectile projectile;

    /// <summary>
    /// fireStartRatio and fireEndRatio are fractions of the attack duration that bound the firing
    /// window.
    /// </summary>
    public float fireStartRatio;

    public float fireEndRatio = 1, verticalOffsetAngles = 30;

    private Collider[] targets;

    private Transform[] origins;
    private Transform nextOrigin;

    private int nextTarget;
    private float nextShot;

    /// <summary>
    /// Reads Targets[NextTarget], so it must run before NextTarget is advanced; WhenTargetShot
    /// receives the collider that was aimed at.
    /// </summary>
    void Fire() {
        Transform origin = nextOrigin;

        Projectile proj = UnExt.ObjectExtensions.Instantiate(this, projectile, origin.position, origin.rotation);

        // Tilts the projectile about its own right axis by verticalOffsetAngles before it is given
        // its target.
        proj.transform.RotateAround(proj.transform.position, proj.transform.right, verticalOffsetAngles);

        Collider target = Targets[NextTarget];

        proj.Target = target;

        Level_Controller.ShakeCam(0.15f, origin.position);

        if (WhenTargetShot != null) {
            WhenTargetShot(target);
        }
    }

    internal Action<UnityEngine.Collider> WhenTargetShot;

    public Collider[] Targets {

        get { return targets; }

        set {
            this.targets = value;
            NextTarget = 0;
        }
    }

    internal Transform[] Origins {
        get { return origins; }

        set {
            // Keeps the position in the muzzle cycle across reassignment: the current muzzle's
            // index in the old array is wrapped into the new one, or index 0 is used when there is
            // no current muzzle or it is absent.
            var i = nextOrigin == null ? -1 : System.Array.IndexOf(origins, nextOrigin);

            this.origins = value;

            if (i < 0) {
                nextOrigin = origins[0];
            } else {
                nextOrigin = origins[i % origins.Length];
            }
        }

    }

    private int NextTarget {
        get { return nextTarget; }

        set {
            // Schedules the shot for this index: the first at startFire, the last at endFire, the
            // rest evenly between. E.g. start 10, duration 2, ratios 0.25 and 1 give a window of
            // 10.5 to 12; with 4 targets, shots fall at 10.5, 11, 11.5 and 12.
            nextOrigin = origins[value % origins.Length];

            nextTarget = value;

            var startFire = timeStarted + (float)this.duration * fireStartRatio;
            var endFire = timeStarted + fireEndRatio * (float)this.duration;
            var fireTime = endFire - startFire;

            if (value == 0) {
                nextShot = startFire;
            } else if (value == (Targets.Length - 1)) {
                nextShot = endFire;
            } else {
                if (value < Targets.Length) {
                    nextShot = startFire + value * fireTime / (targets.Length - 1);
                } else {
                    // Past the last target the time becomes float.MaxValue, which stops the loop
                    // in UpdateBehaviour; with one target, index 0 hits the first branch.
                    nextShot = float.MaxValue;
                }
            }
        }
    }

    public override void HitByAttack() {
        base.HitByAttack();
    }

    protected override void SetTarget() {

    }

    public override void UpdateBehaviour() {
        base.UpdateBehaviour();

        // A loop rather than a single check, so several shots due in the same frame all fire.
        while (Time.time > nextShot) {
            Fire();
            NextTarget += 1;
        }
    }

    public override void EndBehaviour() {
        base.EndBehaviour();

        // Fires every remaining target at once, so a state that ends early still launches one
        // projectile per target.
        while (NextTarget < Targets.Length) {
            Fire();
            NextTarget += 1;
        }
    }

    float timeStarted;
    public override void SetAttack() {
        // Anchors the firing window that the NextTarget setter computes from.
        timeStarted = Time.time;
    }
}
