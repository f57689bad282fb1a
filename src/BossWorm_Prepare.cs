/*
 * Wind-up state before an attack. On entry it aims moveDir flat toward the target and can count a
 * wipe. It can also swap the camera to a cinematic state, saving the previous one in a shared
 * static for BossWorm_Spin to restore. It qualifies only when the player is far enough away and
 * the worm is near the centre or roughly faces the target. It then heads for the target early in
 * its duration and afterwards sinks, while every body bone is pinned below the target.
 */
using System;
using UnityEngine;

public class BossWorm_Prepare : EnemyState
{
    public Projector projector;

    private BossWorm_Enemy boss;

    public EnemyState nextstate;

    public bool setCinematic;

    public CameraState cameraState;

    /// <summary>
    /// Static so BossWorm_Spin and BossWorm_Death, separate components, can restore or clear it.
    /// </summary>
    public static CameraState lastCameraState;

    public bool setWipe;

    public float walkPoint;

    public float distance = 5f;

    public float distanceToCenter = 20f;

    public float maxAngle = 90f;

	public float distanceToPlayer = 30f;

    public bool splashes = true;

    public float velocity = 10f;

    public override void SetBehaviour()
    {
        WormSplashParticles.activeParticles = this.splashes;
        this.boss = this.enemy.GetComponent<BossWorm_Enemy>();
        this.boss.ActivateExternalColliders();
        this.moveDir = Level_Controller.targetPos.position - this.enemy.transform.position;
        this.moveDir = new Vector3(this.moveDir.x, 0f, this.moveDir.z);
        this.moveDir.Normalize();
        // The non-short-circuit & evaluates both sides, but the result matches &&.
        if (this.setCinematic & this.cameraState != null)
        {
            GUI_HUD.Instance.cinematicHUD.SetCinematicIn(false);
            BossWorm_Prepare.lastCameraState = CameraController._instance.currentCameraState;
            CameraController._instance.SetState(this.cameraState);
        }
        if (this.setWipe)
        {
            this.boss.DoneWipe();
        }
    }

    public override float ValueState()
    {
        // The player threshold grows with scale while the centre threshold shrinks with it. For
        // example, at scale 1, a player 40 away clears distanceToPlayer 30. Then either being
        // within 20 of WormCenter or an angle under 90° between the centre and target directions
        // gives a random score; otherwise -1 ranks below any non-negative score.
        if (Vector3.Distance(this.enemy.transform.position, Level_Controller.player.transform.position) > this.distanceToPlayer * this.enemy.transform.localScale.x && (Vector3.Distance(this.enemy.transform.position, WormCenter.position) < this.distanceToCenter * (1f / this.enemy.transform.localScale.x) || Vector3.Angle(WormCenter.position - this.enemy.transform.position, Level_Controller.targetPos.position - this.enemy.transform.position) < this.maxAngle))
        {
            return UnityEngine.Random.Range(0f, this.standardValuation);
        }
        return -1f;
    }

    public override void UpdateBehaviour()
    {
        // Before walkPoint, a fraction of duration, the worm heads horizontally for the target at
        // velocity × speedFactor; afterwards it only sinks.
        if (this.currentTimeInOperation / this.duration < this.walkPoint)
        {
            Rigidbody rigidBody = this.enemy.RigidBody;
            Vector3 down = -Vector3.up;
            Vector3 toTarget = new Vector3(Level_Controller.targetPos.position.x - this.enemy.transform.position.x, 0f, Level_Controller.targetPos.position.z - this.enemy.transform.position.z);
            rigidBody.velocity = down + toTarget.normalized * this.velocity * this.enemy.speedFactor;
        }
        else
        {
            this.enemy.RigidBody.velocity = -Vector3.up;
        }
    }

    public override void EndBehaviour()
    {
        this.projector.enabled = false;
    }

    public override void LateUpdateDraw()
    {
        base.LateUpdateDraw();
        // All six bones take the target's x and z and sit distance × 2 below the worm, for example
        // 10 units under it with distance 5.
        this.boss.tail.transform.position = new Vector3(Level_Controller.targetPos.position.x, this.enemy.transform.position.y - this.distance * 2f, Level_Controller.targetPos.position.z);
        this.boss.spine1.transform.position = new Vector3(Level_Controller.targetPos.position.x, this.enemy.transform.position.y - this.distance * 2f, Level_Controller.targetPos.position.z);
        this.boss.spine2.transform.position = new Vector3(Level_Controller.targetPos.position.x, this.enemy.transform.position.y - this.distance * 2f, Level_Controller.targetPos.position.z);
        this.boss.spine3.transform.position = new Vector3(Level_Controller.targetPos.position.x, this.enemy.transform.position.y - this.distance * 2f, Level_Controller.targetPos.position.z);
        this.boss.spine4.transform.position = new Vector3(Level_Controller.targetPos.position.x, this.enemy.transform.position.y - this.distance * 2f, Level_Controller.targetPos.position.z);
        this.boss.head.transform.position = new Vector3(Level_Controller.targetPos.position.x, this.enemy.transform.position.y - this.distance * 2f, Level_Controller.targetPos.position.z);
    }

    public override void SetNextState()
    {
        if (this.nextstate != null)
        {
            this.enemy.SetState(this.nextstate);
        }
        else
        {
            this.enemy.SetWalk();
        }
    }
}
