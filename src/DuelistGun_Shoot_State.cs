/*
 * Runs the player's duel-gun shot as a character state. On entry it resets its aim state. Each
 * update it holds the player still, picks or cycles an enemy target within shotDistance, eases the
 * aim point toward it and turns the camera toward that point. Once the soft attack button is
 * pressed after shotTime, it either ends with an out-of-ammo effect or commits to the shot. With a
 * target, it slows time and hands the camera to the duel camera, waits cameraTime, then spawns the
 * explosion, damages the enemy by its current health and spends a bullet. EndBehaviour undoes the
 * time warp, camera and cinematic HUD only on the path that set them up.
 */
using System;
using UnityEngine;

public class DuelistGun_Shoot_State : CharacterState
{

    /// <summary>
    /// Aim point in world space. It is eased each update toward the target's upper body or toward a
    /// point ahead, and it serves both as the camera's look direction and as the shot's impact
    /// position.
    /// </summary>
    public UnityEngine.Vector3 targetPos;
    public GameObject target;

    /// <summary>
    /// Rebuilt by SetTarget from the overlap sphere each time targeting runs; being a set, a
    /// GameObject with several colliders is listed once.
    /// </summary>
    System.Collections.Generic.HashSet<GameObject> possibleTargets = new System.Collections.Generic.HashSet<GameObject>();

    /// <summary>
    /// Lets SetTarget run once per stick push: it is cleared after retargeting and set again only
    /// when both camera and movement x input are back at zero.
    /// </summary>
    bool checkTarget = true;

    public ParticleSystem shootParticles;
    public ParticleSystem noAmmoParticles;
    public ParticleSystem explosionParticles;

    public LayerMask shotLayers;

    public float shotDistance = 10f;

    public float targetIntStrength = 10f;

    /// <summary>
    /// Minimum time in the state before a shot may fire. SetBehaviour also uses it to scale the
    /// first animation to last this long; a 1.2 s clip with shotTime 0.6 gets speed 2.
    /// </summary>
    public float shotTime = 0.6f;
    public bool hasShot = false;

    public float explosionSize = 0.1f;

    public float noTargetRotationSpeed = 1f;

    public float cameraTime = 0.3f;

    public float slowTime = 0.1f;

    /// <summary>
    /// Accumulates scaled time after a shot at a target; the hit lands once it exceeds cameraTime.
    /// </summary>
    public float cameraTimer;

    public Duel_CameraState duelCamera;

    public Transform gun;

    /// <summary>
    /// Handle returned by TimeWrapper.WarpTime; EndBehaviour disposes it to end the slow motion.
    /// </summary>
    private IDisposable timeWarpDisposer;
    private float cameraRotSpeed = 5f;

    public float distanceUpTargetting = 4f;

    private bool hasTriedToShoot = false;

    /// <summary>
    /// The state may only be entered while the gun controller reports bullets left.
    /// </summary>
    public override Boolean CheckSet()
    {

        return base.GetComponent<DuelistGun_Controller>().CheckBullets();

    }

    /// <summary>
    /// Resets per-entry state so a previous shot's target, timer or flags don't carry over;
    /// targetPos starts one unit in front of the player so the first Lerp begins nearby.
    /// </summary>
    public override void SetBehaviour()
    {
        animationsSpeeds[0] = animations[0].length / shotTime;
        target = null;
        targetPos = transform.position + transform.forward;
        possibleTargets.Clear();
        checkTarget = true;
        hasShot = false;

        cameraTimer = 0f;
        hasTriedToShoot = false;

    }

    public override void LateUpdateDraw()
    {
        base.LateUpdateDraw();

        // Before the shot, the camera direction slerps toward the vector from the player to the
        // aim point, lowered by distanceUpTargetting along the player's up, at a rate scaled by
        // speedFactor and cameraRotSpeed.
        if (!hasShot)
        {
            CameraState.currentVector = Vector3.Slerp(CameraState.currentVector, targetPos - transform.position - transform.up * distanceUpTargetting, Time.deltaTime * player.speedFactor * cameraRotSpeed).normalized;
        }
        else if (target)
        {
        }
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {
            // The player stands still for the whole state.
            player.RigidBody.velocity = Vector3.zero;

            if (!hasShot)
            {
                if (checkTarget)
                {
                    // Retarget when there is no target yet or when any horizontal camera or
                    // movement input is present; clearing checkTarget then blocks repeats until
                    // that input returns to zero.
                    if (target == null || GameInput.GetCameraInput().x < 0 || GameInput.GetCameraInput().x > 0 || GameInput.GetAxisInput(player.gravityVector).x < 0 || GameInput.GetAxisInput(player.gravityVector).x > 0)
                    {
                        SetTarget();
                        checkTarget = false;
                    }
                }

                if (GameInput.GetCameraInput().x == 0)
                {
                    if (GameInput.GetAxisInput(player.gravityVector).x == 0)
                    {
                        checkTarget = true;
                    }
                }

                if (target)
                {
                    // The aim point eases toward the target's upper body at targetIntStrength per
                    // scaled second, and moveDir follows it so the facing tracks the aim.
                    targetPos = Vector3.Lerp(targetPos, target.GetComponent<Enemy_CharacterController>().position_upperBody.position, Time.deltaTime * player.speedFactor * targetIntStrength);

                    moveDir = targetPos - transform.position;

                }
                else
                {

                    // Without a target, the aim point drifts toward a spot shotDistance ahead
                    // along the current moveDir; horizontal movement input, when present, replaces
                    // moveDir directly.
                    targetPos = Vector3.Lerp(targetPos, transform.position + moveDir * shotDistance, Time.deltaTime * player.speedFactor * targetIntStrength);

                    moveDir = targetPos - transform.position;

                    if (GameInput.GetAxisInput(player.currentNormal).x != 0)
                    {
                        moveDir = GameInput.GetAxisInput(player.currentNormal);
                    }
                }

                // Removing the component along the surface normal and normalizing keeps moveDir a
                // unit vector in the ground plane; a zero vector stays zero.
                moveDir -= Vector3.Project(moveDir, player.currentNormal);

                moveDir.Normalize();

                if (GameInput.IsPressed(InputButton.AttackSoft) && currentTimeInOperation > shotTime)
                {
                    if (!base.GetComponent<DuelistGun_Controller>().CheckBullets())
                    {
                        // No bullets: play the empty effect, record the attempt and leave through
                        // SetEndState.
                        noAmmoParticles.Simulate(0.0005f, true);
                        noAmmoParticles.Play();

                        hasTriedToShoot = true;

                        SetEndState();

                    }
                    else
                    {
                        // From here on, aiming and targeting stop; with no target, the next update
                        // takes the final else branch, which spends a bullet and returns to
                        // walking.
                        hasShot = true;

                        if (target)
                        {
                            // Slow time and switch to the duel camera, framing from the gun to the
                            // target's head, or to its upper body when it has no head transform;
                            // EndBehaviour reverts this because hasShot and target are both set.
                            timeWarpDisposer = TimeWrapper.WarpTime(slowTime);

                            CameraController._instance.SetState(duelCamera);

                            Enemy_CharacterController targetController = target.GetComponent<Enemy_CharacterController>();
                            if (targetController.position_head != null)
                            {
                                duelCamera.targetPosition = targetController.position_head.position;
                            }
                            else
                            {
                                duelCamera.targetPosition = targetController.position_upperBody.position;
                            }
                            duelCamera.gunPosition = gun.position;
                            duelCamera.duelTime = cameraTime;
                            duelCamera.player = player;

                            GUI_HUD.Instance.cinematicHUD.SetCinematicIn(false);
                        }
                    }


                }

            }
            else if (target)
            {
                // The hit waits until cameraTime of scaled time has passed since the shot.
                cameraTimer += Time.deltaTime * player.speedFactor;
                if (cameraTimer > cameraTime)
                {

                    shootParticles.Simulate(0.0005f, true);
                    shootParticles.Play();

                    // The impact is at the aim point; dir points from the right hand to it, and
                    // the hit position is pulled back along dir by explosionSize and offset by
                    // upDir.
                    Vector3 pos = targetPos;

                    Vector3 dir = pos - player.position_rightHand.position;
                    dir.Normalize();

                    GameObject explosion = GameObject.Instantiate(explosionParticles.gameObject);
                    explosion.transform.parent = null;
                    explosion.transform.position = pos;
                    explosion.GetComponent<ParticleSystem>().Simulate(0.0005f, true);
                    explosion.GetComponent<ParticleSystem>().Play();

                    Enemy_CharacterController controller = CombatSystem.GetEnemyController(target.GetComponent<Collider>());
                    // The damage amount passed is the enemy's current health, unblockable and
                    // direct, along moveDir.
                    CombatSystem.DoEnemyDamageWithPause(controller, controller.currentHealth, CombatSystem.Hit_Strength.UNBLOCKABLE, CombatSystem.Damage_Type.DIRECT, moveDir, pos - dir * explosionSize - upDir, true);

                    Level_Controller.ShakeCam(0.15f, this.transform.position);

                    base.GetComponent<DuelistGun_Controller>().UseBullet();

                    player.SetWalk();

                }
            }
            else
            {
                // A shot with no target spends the bullet at once, with no damage or effects.
                base.GetComponent<DuelistGun_Controller>().UseBullet();
                player.SetWalk();
            }


            // Leaving the ground switches to falling only while still aiming; after a shot commits
            // it is not interrupted.
            if (!CheckGround() && !hasShot)
            {
                player.SetFall();

            }



        }
    }

    /// <summary>
    /// After animation, rotates the upper body around the lower body by the angle between the
    /// hand's right axis and the aim. The fraction applied ramps from 0 to 1 over a second
    /// shotTime; with shotTime 0.6, at 0.9 s half the angle is applied.
    /// </summary>
    void LateUpdate()
    {
        if (target && currentTimeInOperation > shotTime)
        {
            player.position_upperBody.RotateAround(player.position_lowerBody.position, player.position_rightHand.forward, -Vector3.Angle(player.position_rightHand.right, targetPos - player.position_rightHand.position) * Mathf.Clamp((currentTimeInOperation - shotTime) / shotTime, 0f, 1f));
        }
    }

    /// <summary>
    /// Gathers colliders on the enemy layer within shotDistance. With no current target, it takes
    /// the living enemy at the smallest angle to moveDir; otherwise it cycles sideways according to
    /// the sign of the horizontal input.
    /// </summary>
    public void SetTarget()
    {
        possibleTargets.Clear();

        Collider[] cols = Physics.OverlapSphere(transform.position, shotDistance, player.enemy_LayerMask);

        foreach (Collider col in cols)
        {
            possibleTargets.Add(col.gameObject);
        }

        if (target == null)
        {
            // 360 is above any Vector3.Angle result (0 to 180), so the first living enemy always
            // qualifies.
            float min = 360;
            foreach (GameObject collider in possibleTargets)
            {
                if (collider.GetComponent<Enemy_CharacterController>() && collider.GetComponent<Enemy_CharacterController>().currentHealth > 0)
                {
                    if (Vector3.Angle(moveDir, collider.transform.position - transform.position) < min)
                    {
                        min = Vector3.Angle(moveDir, collider.transform.position - transform.position);
                        target = collider;
                    }
                }
            }
        }
        else
        {
            GameObject _target = null;

            // Positive input: each other living enemy scores its angle from the current target's
            // direction, plus 180 when the cross product has negative y, so the side without the
            // penalty ranks first. Example: 30° on the favoured side scores 30, 30° on the other
            // side scores 210.
            if (GameInput.GetCameraInput().x > 0 || GameInput.GetAxisInput(player.gravityVector).x > 0)
            {
                float min = 360;
                foreach (GameObject collider in possibleTargets)
                {
                    if (collider != target)
                    {
                        float angle = Vector3.Angle(collider.transform.position - transform.position, target.transform.position - transform.position);
                        if (Vector3.Cross(collider.transform.position - transform.position, target.transform.position - transform.position).y < 0)
                        {
                            angle += 180;
                        }

                        if (collider.GetComponent<Enemy_CharacterController>() && collider.GetComponent<Enemy_CharacterController>().currentHealth > 0)
                        {
                            if (angle < min)
                            {
                                min = angle;
                                _target = collider;

                            }
                        }
                    }
                }
            }
            else if (GameInput.GetCameraInput().x < 0 || GameInput.GetAxisInput(player.gravityVector).x < 0)
            {
                // Negative input mirrors the positive case with the cross-product sign flipped;
                // max serves as a running minimum.
                float max = 360;
                foreach (GameObject collider in possibleTargets)
                {
                    if (collider != target)
                    {
                        float angle = Vector3.Angle(collider.transform.position - transform.position, target.transform.position - transform.position);
                        if (Vector3.Cross(collider.transform.position - transform.position, target.transform.position - transform.position).y > 0)
                        {
                            angle += 180;
                        }

                        if (collider.GetComponent<Enemy_CharacterController>() && collider.GetComponent<Enemy_CharacterController>().currentHealth > 0)
                        {
                            if (angle < max)
                            {
                                max = angle;
                                _target = collider;

                            }
                        }
                    }
                }
            }

            // The target changes only if a candidate was found; with no other living enemy in
            // range the current one stays.
            if (_target)
            {
                target = _target;
            }
        }
    }


    /// <summary>
    /// Only the path with a shot and a target set up the time warp, duel camera and cinematic HUD,
    /// so only that path releases them.
    /// </summary>
    public override void EndBehaviour()
    {
        if (hasShot && target)
        {
            timeWarpDisposer.Dispose();
            timeWarpDisposer = null;
            CameraController._instance.ReleaseState();
            GUI_HUD.Instance.cinematicHUD.SetCinematicOut();
        }
    }

    public override void SetEndState()
    {
        player.SetWalk();
    }

    public override void PlayEndSound()
    {
        // The end sound plays only if a shot was actually taken and clips are available.
        if (hasShot && EndAudio.enabled)
        {
            if (EndAudio.numberClips > 0)
            {
                PlaySound(player.audioSource, EndAudio.clipsToChooseFrom, EndAudio);
            }
        }
    }
}
