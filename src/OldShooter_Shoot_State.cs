/*
 * Player state for a standing shot. While active, it pins the player in place and steers an aim
 * point, `targetPos`, either toward a locked enemy or along the facing direction. Once `shotTime`
 * has passed with the attack button held, or with autoattack on, it fires `numberShots` pellets
 * and ends. `SetBehaviour` loads stats from the sibling `OldShooter_Controller` and resets
 * per-entry flags. `UpdateBehaviour` aims and fires. `LateUpdateDraw` swings the camera toward the
 * aim, and `LateUpdate` tilts the upper body. Each pellet spawns an explosion and damages enemies
 * in its radius unless an active `HitBlocker` there absorbs it. `SetEndState` then chooses recoil
 * or walk.
 */
using System.Collections.Generic;
using UnityEngine;

public class OldShooter_Shoot_State : CharacterState
{
    public float shotDistance = 10f;
    /// <summary>
    /// Rebuilt on every target search; as a set, it lists a GameObject once even when several of
    /// its colliders overlap the search sphere.
    /// </summary>
    private HashSet<GameObject> possibleTargets = new HashSet<GameObject>();
    /// <summary>
    /// Per-second rate, scaled by the player's `speedFactor`, at which `targetPos` lerps toward its
    /// goal.
    /// </summary>
    public float targetIntStrength = 10f;
    public float shotTime = 0.6f;
    public float explosionSize = 0.5f;
    public int damage = 1;
    public CharacterState recoilState;
    public bool doTarget = true;
    /// <summary>
    /// Largest angle in degrees between `moveDir` and an enemy that `FindTarget` will still snap
    /// to.
    /// </summary>
    public float noTargetShotCorrectionAngle = 20f;
    public Vector3 targetPos;
    public float noTargetRotationSpeed = 1f;
    public GameObject target;
    public ParticleSystem shootParticles;
    public ParticleSystem noAmmoParticles;
    public ParticleSystem explosionParticles;
    public LayerMask shotLayers;
    /// <summary>
    /// Gates `SetTarget` so that a held stick or camera flick switches target only once; it re-arms
    /// when horizontal input returns to zero.
    /// </summary>
    protected bool checkTarget = true;
    public int numberShots = 1;
    public CombatSystem.Hit_Strength attack_Strength;
    public CombatSystem.Damage_Type attack_Type;
    public bool ignoreTargetCam;
    private float cameraRotSpeed = 5f;
    /// <summary>
    /// Set only when bullets were actually fired; it makes `SetEndState` choose recoil.
    /// </summary>
    protected bool hasShot;
    /// <summary>
    /// Set only when a shot was attempted with no ammo; `PlayEndSound` needs it.
    /// </summary>
    protected bool hasTriedToShoot;
    public float spread;
    public bool autoattack;
    /// <summary>
    /// The camera looks at the aim point from this far above the player.
    /// </summary>
    public float distanceUpTargetting = 4f;

    public override void SetBehaviour()
    {
        // The controller's upgradable fields are cast to read their current upgraded values;
        // `shotTime` must be loaded before the animation speed below uses it.
        this.numberShots = (int)(UpgradeValue<int>) GetComponent<OldShooter_Controller>().numberOfPellets;
        this.spread = (float)(UpgradeValue<float>) GetComponent<OldShooter_Controller>().spread;
        this.shotTime = (float)(UpgradeValue<float>) GetComponent<OldShooter_Controller>().standingShotDuration;
        this.damage = (int)(UpgradeValue<int>) GetComponent<OldShooter_Controller>().shotDamage;
        this.targetIntStrength = (float)(UpgradeValue<float>) GetComponent<OldShooter_Controller>().targetingSpeed;
        this.attack_Type = (CombatSystem.Damage_Type)(UpgradeValue<CombatSystem.Damage_Type>) GetComponent<OldShooter_Controller>().attackType;
        // Plays the shot clip at a speed that makes it fill `shotTime`: a 1.2 s clip with
        // `shotTime` 0.6 plays at 2x.
        this.animationsSpeeds[0] = this.animations[0].length / this.shotTime;
        this.target = null;
        // The aim point starts at the player, so in targeting mode it lerps outward from there.
        this.targetPos = transform.position;
        this.possibleTargets.Clear();
        this.checkTarget = true;
        this.hasShot = false;
        this.hasTriedToShoot = false;
    }

    public override void LateUpdateDraw()
    {
        base.LateUpdateDraw();
        // The camera is left alone in non-targeting mode, when `ignoreTargetCam` is set, or while
        // the camera is in a special state.
        if (!this.doTarget || this.ignoreTargetCam || CameraController._instance.currentCameraState.IsSpecialState)
            return;
        // Slerps the shared camera vector toward the direction from an offset above the player to
        // the aim point, at 5 × `speedFactor` per second, and keeps it unit length.
        CameraState.currentVector = Vector3.Slerp(CameraState.currentVector, this.targetPos - transform.position - transform.up * this.distanceUpTargetting, Time.deltaTime * CharacterState.player.speedFactor * this.cameraRotSpeed).normalized;
    }

    public override void UpdateBehaviour()
    {
        if (!this.activeState)
            return;

        var character = CharacterState.player;
        // Velocity is zeroed every frame, so the player stands still for the whole state.
        character.RigidBody.velocity = Vector3.zero;

        Enemy_CharacterController targetController;
        Vector3 targetVector;
        if (this.doTarget)
        {
            // With a target held and no horizontal input, the switch below is skipped this frame.
            // When input then appears while `checkTarget` is still true from the last frame,
            // `SetTarget` runs once and clears it, and it stays cleared until the input is
            // released.
            if (this.checkTarget && !(this.target == null) && (GameInput.GetCameraInput().x == 0f && GameInput.GetAxisInput(CharacterState.player.gravityVector).x == 0f))
            {
                this.checkTarget = false;
            }

            if (this.checkTarget)
            {
                this.SetTarget();
                this.checkTarget = false;
            }
            if (GameInput.GetCameraInput().x == 0f && GameInput.GetAxisInput(CharacterState.player.gravityVector).x == 0f)
                this.checkTarget = true;

            if (this.target)
            {
                targetController = this.target.GetComponent<Enemy_CharacterController>();
                // Aims at the head when the enemy has one, otherwise at the upper body.
                targetVector = targetController.position_head != null ? targetController.position_head.position : targetController.position_upperBody.position;
                this.targetPos = Vector3.Lerp(this.targetPos, targetVector, Time.deltaTime * CharacterState.player.speedFactor * this.targetIntStrength);
                this.moveDir = this.targetPos - transform.position;
            }
            else
            {
                // With no target, the aim point drifts toward `shotDistance` ahead along
                // `moveDir`, and any horizontal stick input replaces `moveDir` outright.
                this.targetPos = Vector3.Lerp(this.targetPos, transform.position + this.moveDir * this.shotDistance, Time.deltaTime * CharacterState.player.speedFactor * this.targetIntStrength);
                this.moveDir = this.targetPos - transform.position;
                if (GameInput.GetAxisInput(character.currentNormal).x != 0f)
                    this.moveDir = GameInput.GetAxisInput(character.currentNormal);
            }
            // Drops the component along the surface normal so the facing stays in the ground plane
            // before normalizing.
            this.moveDir -= Vector3.Project(this.moveDir, character.currentNormal);
            this.moveDir.Normalize();
        }
        else
        {
            // Non-targeting mode: the stick turns `moveDir` gradually, and the aim point sits
            // exactly `shotDistance` ahead with no smoothing.
            Vector3 axisInput = GameInput.GetAxisInput(CharacterState.player.gravityVector);
            if (axisInput.magnitude > 0f)
            {
                axisInput.Normalize();
                axisInput = Vector3.Slerp(this.moveDir, axisInput, Time.deltaTime * CharacterState.player.speedFactor * this.noTargetRotationSpeed);
                this.moveDir = axisInput;
            }
            this.targetPos = transform.position + this.moveDir * this.shotDistance;
        }
        if (GameInput.IsPressed(new InputButton[] { InputButton.AttackSoft }) || this.autoattack)
        {
            // Firing waits until `shotTime` has elapsed. Without the button or autoattack, the
            // state keeps running past that point, and `SetEndState` runs only from inside this
            // block.
            if (this.currentTimeInOperation > this.shotTime)
            {
                // Empty: this plays the no-ammo effect and marks the attempt, and `hasShot` stays
                // false, so the state ends in walk.
                if (!GetComponent<OldShooter_Controller>().CheckBullets())
                {
                    this.noAmmoParticles.Simulate(0.0005f, true);
                    this.noAmmoParticles.Play();
                    this.hasTriedToShoot = true;
                }
                else
                {
                    // In non-targeting mode, the aim can snap onto an enemy within
                    // `noTargetShotCorrectionAngle` just before firing.
                    if (!this.doTarget)
                        this.FindTarget();
                    this.hasShot = true;
                    this.shootParticles.Simulate(0.0005f, true);
                    this.shootParticles.Play();
                    for (int index = 0; index < this.numberShots; ++index)
                    {
                        RaycastHit hitInfo;
                        // Each pellet aims at a random point within `spread` of the aim point; the
                        // linecast from the right hand moves the impact to the first `shotLayers`
                        // surface in the way.
                        Vector3 impactPoint = this.targetPos + Random.insideUnitSphere * this.spread;
                        if (Physics.Linecast(character.position_rightHand.position, impactPoint, out hitInfo, this.shotLayers))
                            impactPoint = hitInfo.point;
                        Vector3 normalized = (impactPoint - CharacterState.player.position_rightHand.position).normalized;
                        GameObject explosion = Object.Instantiate<GameObject>(this.explosionParticles.gameObject);
                        explosion.transform.parent = null;
                        explosion.transform.position = impactPoint;
                        explosion.GetComponent<ParticleSystem>().Simulate(0.0005f, true);
                        explosion.GetComponent<ParticleSystem>().Play();
                        Collider[] colliderArray = Physics.OverlapSphere(impactPoint, this.explosionSize, this.shotLayers);
                        bool blocked = false;
                        // Every active blocker in the blast radius gets `DoBlock`, and any one of
                        // them cancels all damage from this pellet.
                        foreach (Collider collider in colliderArray)
                        {
                            HitBlocker blocker = collider.GetComponent<HitBlocker>();
                            if (blocker && blocker.blockerActive)
                            {
                                blocked = true;
                                blocker.DoBlock(character, this.attack_Strength, false);
                            }
                        }
                        if (!blocked)
                        {
                            // The set is fresh per pellet, so an enemy with several colliders
                            // takes one hit per pellet. Three pellets landing on one enemy still
                            // give three damage calls.
                            HashSet<Enemy_CharacterController> enemiesHit = new HashSet<Enemy_CharacterController>();
                            foreach (Collider col in colliderArray)
                            {
                                Enemy_CharacterController enemyController = CombatSystem.GetEnemyController(col);
                                if (enemyController && enemiesHit.Add(enemyController))
                                    CombatSystem.DoEnemyDamageWithPause(enemyController, this.damage, this.attack_Strength, this.attack_Type, this.moveDir, impactPoint, true);
                            }
                        }
                    }
                    // Camera shake and bullet use happen once per trigger pull, whatever
                    // `numberShots` is.
                    Level_Controller.ShakeCam(0.15f, transform.position);
                    GetComponent<OldShooter_Controller>().UseBullet();
                }
                this.SetEndState();
            }
        }
        // The ground check runs every frame, and losing ground hands the player to the fall state.
        if (!this.CheckGround())
            CharacterState.player.SetFall();
    }

    /// <summary>
    /// Leans the upper body toward the aim point in proportion to how much of `shotTime` has
    /// passed.
    /// </summary>
    private void LateUpdate()
    {
        if (!this.doTarget || !this.target)
            return;
        float tiltSign = 1f;
        // When the aim point lies above the right hand along the surface normal, the rotation sign
        // flips.
        if (Vector3.Dot(CharacterState.player.currentNormal, Vector3.Project(this.targetPos - CharacterState.player.position_rightHand.position, CharacterState.player.currentNormal)) > 0f)
            tiltSign = -1f;
        // Rotates around the lower body about the upper body's right axis. Example: a 30° angle
        // between the hand's right axis and the target, halfway through `shotTime`, gives a 15°
        // lean.
        CharacterState.player.position_upperBody.RotateAround(CharacterState.player.position_lowerBody.position, CharacterState.player.position_upperBody.transform.right, tiltSign * Vector3.Angle(CharacterState.player.position_rightHand.transform.right, this.targetPos - CharacterState.player.position_rightHand.position) * Mathf.Clamp(this.currentTimeInOperation / this.shotTime, 0.0f, 1f));
    }

    /// <summary>
    /// Gathers enemy-layer colliders within `shotDistance`. Only when no target is set does it pick
    /// the live `Enemy_CharacterController` with the smallest angle to `moveDir` under the
    /// correction angle. With any target, it then places the aim half the target state's `upDir`
    /// above the target.
    /// </summary>
    public void FindTarget()
    {
        this.possibleTargets.Clear();
        foreach (Collider col in Physics.OverlapSphere(transform.position, this.shotDistance, CharacterState.player.enemy_LayerMask))
            this.possibleTargets.Add(col.gameObject);
        if (this.target == null)
        {
            float bestAngle = this.noTargetShotCorrectionAngle;
            foreach (GameObject possibleTarget in this.possibleTargets)
            {
                float angle = Vector3.Angle(this.moveDir, possibleTarget.transform.position - transform.position);
                if (possibleTarget.GetComponent<Enemy_CharacterController>() && possibleTarget.GetComponent<Enemy_CharacterController>().currentHealth > 0 && angle < bestAngle)
                {
                    bestAngle = angle;
                    this.target = possibleTarget;
                }
            }
        }
        if (!(this.target != null))
            return;
        this.targetPos = this.target.transform.position + this.target.GetComponent<Enemy_CharacterController>().currentState.upDir / 2f;
    }

    /// <summary>
    /// Without a target, this picks the live enemy closest in angle to `moveDir`; the 360 start
    /// accepts any angle, which tops out at 180. With a target, a horizontal input picks the
    /// candidate nearest in angle to the current target. Candidates on the other side, by the sign
    /// of the cross product's world-y component, get 180 added, so those on the requested side rank
    /// first. If none qualifies, the target is kept.
    /// </summary>
    public void SetTarget()
    {
        this.possibleTargets.Clear();
        foreach (Collider col in Physics.OverlapSphere(transform.position, this.shotDistance, CharacterState.player.enemy_LayerMask))
            this.possibleTargets.Add(col.gameObject);
        if (this.target == null)
        {
            float bestAngle = 360f;
            foreach (GameObject possibleTarget in this.possibleTargets)
            {
                float angle = Vector3.Angle(this.moveDir, possibleTarget.transform.position - transform.position);
                if (possibleTarget.GetComponent<Enemy_CharacterController>() && possibleTarget.GetComponent<Enemy_CharacterController>().currentHealth > 0 && angle < bestAngle)
                {
                    bestAngle = angle;
                    this.target = possibleTarget;
                }
            }
        }
        else
        {
            GameObject nextTarget = null;
            if (this.checkTarget && (GameInput.GetCameraInput().x < 0f || GameInput.GetAxisInput(CharacterState.player.gravityVector).x > 0f))
            {
                float bestAngle = 360f;
                foreach (GameObject possibleTarget in this.possibleTargets)
                {
                    if (possibleTarget != this.target)
                    {
                        float angle = Vector3.Angle(possibleTarget.transform.position - transform.position, this.target.transform.position - transform.position);
                        if (Vector3.Cross(possibleTarget.transform.position - transform.position, this.target.transform.position - transform.position).y < 0f)
                            angle += 180f;
                        if (possibleTarget.GetComponent<Enemy_CharacterController>() && possibleTarget.GetComponent<Enemy_CharacterController>().currentHealth > 0 && angle < bestAngle)
                        {
                            bestAngle = angle;
                            nextTarget = possibleTarget;
                        }
                    }
                }
            }
            else if (this.checkTarget && (GameInput.GetCameraInput().x > 0f || GameInput.GetAxisInput(CharacterState.player.gravityVector).x < 0f))
            {
                float bestAngle = 360f;
                foreach (GameObject possibleTarget in this.possibleTargets)
                {
                    if (possibleTarget != this.target)
                    {
                        float angle = Vector3.Angle(possibleTarget.transform.position - transform.position, this.target.transform.position - transform.position);
                        if (Vector3.Cross(possibleTarget.transform.position - transform.position, this.target.transform.position - transform.position).y > 0f)
                            angle += 180f;
                        if (possibleTarget.GetComponent<Enemy_CharacterController>() && possibleTarget.GetComponent<Enemy_CharacterController>().currentHealth > 0 && angle < bestAngle)
                        {
                            bestAngle = angle;
                            nextTarget = possibleTarget;
                        }
                    }
                }
            }
            if (!nextTarget)
                return;
            this.target = nextTarget;
        }
    }

    /// <summary>
    /// Clearing the target makes the next entry search afresh; recoil follows only a real shot.
    /// </summary>
    public override void SetEndState()
    {
        this.target = null;
        if (this.hasShot)
            CharacterState.player.SetState(this.recoilState);
        else
            CharacterState.player.SetWalk();
    }

    public override void PlayEndSound()
    {
        // The end sound plays only after an attempt with no ammo, and only when end audio is
        // enabled and has clips.
        if (!this.hasTriedToShoot || !this.EndAudio.enabled || this.EndAudio.numberClips <= 0)
            return;
        this.PlaySound(CharacterState.player.audioSource, this.EndAudio.clipsToChooseFrom, this.EndAudio);
    }
}
