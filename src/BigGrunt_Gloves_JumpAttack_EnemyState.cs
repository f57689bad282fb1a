/*
 * Runs a two-phase leaping slam. During chargeDuration the enemy stands, turns toward
 * Level_Controller.targetPos and refreshes its ground normal. After that it flies for realDuration
 * with velocity shaped by the vertical and horizontal curves, and spawns left and right trails
 * past the leap's midpoint. From then on it deals attack 0's damage when touching the player or
 * the ground. Hitting the ground plays particles, hands over to the fall state and pushes the body
 * into the ground; a modifier added on entry is removed in EndBehaviour, so those two calls must
 * stay paired.
 */
using UnityEngine;
using System;

public class BigGrunt_Gloves_JumpAttack_EnemyState : EnemyState {

    public float rotationSpeed = 150;
    public float horizontalSpeed = 5;
    public float verticalSpeed = 5;
    public AnimationCurve horizontalSpeedCurve;
    public AnimationCurve verticalSpeedCurve;
    public float chargeDuration = 0.35f;
    public float jumpAnimDuration = 0.75f;
    public float hitAnimDuration = 1f;
    public GameObject LTrail;
    public GameObject RTrail;
    GameObject currentTrail_L;
    GameObject currentTrail_R;
    /// <summary>
    /// Total length of charge plus leap; the leap itself lasts durationWithCharge minus
    /// chargeDuration.
    /// </summary>
    public float durationWithCharge = 2f;
    /// <summary>
    /// Set only in SetBehaviour and used as a divisor for leap progress, so SetBehaviour must run
    /// before any update or collision callback reads it.
    /// </summary>
    float realDuration;

    public ParticleSystem hitGroundParticles;

    public Enemy_Modifier knockDown_Forced_Modifier;

    public override void InitializeBehaviour(){

        enemy = transform.parent.GetComponent<Enemy_CharacterController>();

    }

	public override void SetBehaviour(){
		
        upDir = enemy.gravityVector;
        target = Level_Controller.targetPos;
        moveDir = transform.forward;

        // Flattens the starting direction onto the ground plane so the leap starts level.
        moveDir -= Vector3.Project(moveDir, currentNormal);
        moveDir.Normalize();

        enemy.canMove = true;

        // With the defaults 2 and 0.35 the leap lasts 1.65 s.
        realDuration = durationWithCharge - chargeDuration;

        enemy.AddModifier(knockDown_Forced_Modifier);

	}

    public override void UpdateBehaviour()
    {
        if (activeState)
        {

            // During the leap the up direction follows the last ground normal; the charge branch
            // below replaces it with gravityVector.
            upDir = currentNormal;
            upDir.Normalize();

            if (currentTimeInOperation < chargeDuration)
            {
                upDir = enemy.gravityVector;

                // Samples the ground between one currentNormal length below and above the body,
                // keeping the normal current on every charge frame.
                currentNormal = GetGroundNormal(enemy.transform.position - currentNormal, enemy.transform.position + currentNormal);

                Vector3 tempDir = Level_Controller.targetPos.position - transform.position;
                tempDir.Normalize();

                // 150 degrees per second is about 2.62 rad/s, three times the first punch's turn
                // rate, so the enemy can swing around quickly while charging.
                moveDir = Vector3.RotateTowards(moveDir, tempDir, rotationSpeed / 360 * (float)Math.PI * 2 * enemy.speedFactor * Time.deltaTime, 0);

                moveDir -= Vector3.Project(moveDir, currentNormal);
                moveDir.Normalize();

                // Losing the ground during the charge hands over to the fall state; otherwise the
                // body is held still.
                if (!CheckGround())
                {
                    enemy.SetFall();
                }else
                    enemy.RigidBody.velocity = Vector3.zero;

            }
            else
            {

                // Normalized leap progress, not time left: with the defaults, 1.175 s into the
                // state gives (1.175 - 0.35) / 1.65 = 0.5.
                float remainingTime = (currentTimeInOperation - chargeDuration) / realDuration;

                // Each axis is its curve value at that progress times its base speed and
                // speedFactor, so the two curves set the shape of the arc.
                enemy.RigidBody.velocity = upDir * verticalSpeedCurve.Evaluate(remainingTime) * verticalSpeed * enemy.speedFactor + moveDir * horizontalSpeedCurve.Evaluate(remainingTime) * horizontalSpeed * enemy.speedFactor;

                // Each trail is created only once past the midpoint; its null check stops later
                // frames from spawning more.
                if(remainingTime > 0.5f)
                {

                    if (!currentTrail_L)
                    {
                        currentTrail_L = Instantiate(LTrail);

                        currentTrail_L.transform.parent = LTrail.transform.parent; ;
                        currentTrail_L.transform.position = LTrail.transform.position;
                        currentTrail_L.transform.rotation = LTrail.transform.rotation;

                        currentTrail_L.GetComponent<WeaponTrail>().StartTrail();

                    }

                    if (!currentTrail_R)
                    {
                        currentTrail_R = Instantiate(RTrail);

                        currentTrail_R.transform.parent = RTrail.transform.parent; ;
                        currentTrail_R.transform.position = RTrail.transform.position;
                        currentTrail_R.transform.rotation = RTrail.transform.rotation;

                        currentTrail_R.GetComponent<WeaponTrail>().StartTrail();

                    }
                }

            }
        }
    }

    public override void UpdateAnimation(){

        if (activeState)
        {

            // Each clip's speed makes animationLoops plays fit its own phase length: a 1 s clip
            // with one loop over the 0.35 s charge plays at about 2.86, then scales with
            // speedFactor.
            animationsSpeeds[0] = (animationLoops * animations[0].length) / chargeDuration;
            enemy.model_animation[animations[0].name].speed = animationsSpeeds[0] * enemy.speedFactor;

            animationsSpeeds[1] = (animationLoops * animations[1].length) / jumpAnimDuration;
            enemy.model_animation[animations[1].name].speed = animationsSpeeds[1] * enemy.speedFactor;

             animationsSpeeds[2] = (animationLoops * animations[2].length) / hitAnimDuration;
            enemy.model_animation[animations[2].name].speed = animationsSpeeds[2] * enemy.speedFactor;

            // Clip choice follows the same phases as movement: clip 0 while charging, clip 1 for
            // the first half of the leap, clip 2 after; the IsPlaying checks stop the crossfade
            // restarting every frame.
            if (currentTimeInOperation < chargeDuration)
            {

                if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
                {

                    // The crossfade time shrinks as speedFactor grows, so blends keep pace with
                    // the faster clips.
                    enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1/enemy.speedFactor));
                }

            }else
                if ((currentTimeInOperation - chargeDuration) / realDuration < 0.5)
            {

                if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
                {
                    enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / enemy.speedFactor));
                }

            }else
                {

                if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name))
                {

                    enemy.model.GetComponent<Animation>().CrossFade(animations[2].name, crossFadeSpeed * (1 / enemy.speedFactor));


                }

            }
		}

	}

	public override void GroundCollision (Collision collision){

        // Only contact in the second half of the leap counts as the landing hit; earlier touches
        // are ignored.
        if ((currentTimeInOperation - chargeDuration) / realDuration > 0.5f)
        {

            if (attacks[0].CheckPlayerAtCollision(0))
                attacks[0].DoDamage(0);

            // Simulate with restart set resets the system to almost zero time before Play, so each
            // landing replays the burst from its start.
            hitGroundParticles.Simulate(0.0005f, true);
            hitGroundParticles.Play();

            enemy.SetFall();
            currentNormal = GetGroundNormal(enemy.transform.position - currentNormal, enemy.transform.position + currentNormal);
            // After switching to the fall state, velocity is aimed against the ground normal at
            // verticalSpeed.
            enemy.RigidBody.velocity = -currentNormal * verticalSpeed;
        }

    }

	public override void SetNextState(){

		enemy.SetFall ();

	}

	public override void GroundCollisionStay(Collision collision){ 

		
	}

	public override void GroundCollisionExit (Collision collision)
	{

	}

	public override float ValueState(){

        if (enemy && enemy.isInCamera())
        {
            // Offset to the player from the parent, with its component along the parent's up
            // removed, so only ground distance counts.
            Vector3 distanceToPlayer = Level_Controller.targetPos.position - transform.parent.position - Vector3.Project(Level_Controller.targetPos.position - transform.parent.position, transform.parent.up);
            // Expected horizontal reach: with horizontalSpeed 5 and a 1.65 s leap it is 4.125, so
            // the state is rated only when the player is between 3.3 and 4.95 away.
            float calculableRange = horizontalSpeed * (durationWithCharge - chargeDuration) / 2;

            if (distanceToPlayer.magnitude > calculableRange * 0.8f && distanceToPlayer.magnitude < calculableRange * 1.2f)
            {

                return UnityEngine.Random.Range(standardValuation / 2, standardValuation);

            }
        }
        return 0;
    }

    public override void PlayerCollision(Collision collision)
    {
        // Uses the same second-half gate as the ground hit, so direct contact also damages only
        // late in the leap.
        if ((currentTimeInOperation - chargeDuration) / realDuration > 0.5f)
        {

            if (attacks[0].CheckPlayerAtCollision(0))
                attacks[0].DoDamage(0);

        }

    }

	public override void EndBehaviour(){

        enemy.RemoveModifier(knockDown_Forced_Modifier);
        ActivateBlockers();

        if (currentTrail_L)
            currentTrail_L.GetComponent<WeaponTrail>().emit = false;

        if (currentTrail_R)
            currentTrail_R.GetComponent<WeaponTrail>().emit = false;

    }

}
