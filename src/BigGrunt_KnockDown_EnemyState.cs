/*
 * Drives a knockdown. The enemy is pushed back along -moveDir with a brief launch, then falls with
 * acceleration until grounded. It then plays a hit-ground clip, and from 60% of duration a
 * stand-up clip. SetState sets per-clip speeds and the start animation, SetBehaviour sets the
 * initial push and adds a modifier that EndBehaviour removes, and UpdateBehaviour integrates
 * pushback decay and fall each frame. A hit while airborne restarts the timer, and ground
 * collisions update the normal and end the fall.
 */
using UnityEngine;
using System;

// -- Script BigGrunt_KnockDown
public class BigGrunt_KnockDown_EnemyState : EnemyState {

	/// <summary>
	/// Signed vertical speed applied against gravityVector: a negative value moves the body along
	/// gravityVector, a positive one against it, capped at fallSpeed.
	/// </summary>
	float currentFall;
	/// <summary>
	/// Pushback speed, decayed each frame by pushBackDrag and never below 0.
	/// </summary>
	float currentPushback;
	bool inAir;

	public float pushBackSpeed = 1;
	public float pushBackDrag = 10;
	public float upwardsSpeed = 2;
	public float fallSpeed = 45;
	public float fallAcceleration = 35;
	public float hitAnimLength = 1;
	public float hitGroundAnimLength = 2;
	public float airHitAnimLength = 2;
	/// <summary>
	/// Fraction of duration at which the stand-up clip takes over.
	/// </summary>
	float standAnimePoint = 0.6f;

	public Transform hitGroundParticles;
    public Enemy_Modifier knockDown_Forced_Modifier;

    public override void SetState (Enemy_CharacterController en){
		
		animationsSpeeds = new float[animations.Length];

		enemy = en;

		groundLayerMask = enemy.groundLayerMask;
		inverseGroundLayerMask = enemy.inverseGroundLayerMask;

		currentTimeInOperation = 0;
		SetBehaviour ();
		activeState = true;

		//animation speed = (animationLoops (quantidade de loops da animacao) * animationLenght (tamanho da animacao)) / duracao
		for (int i = 0; i < animations.Length; i++) {
			animationsSpeeds [i] = (animationLoops * animations [i].length) / duration;
			if (animationsSpeeds[i] < 0)
				animationsSpeeds[i] = animationsSpeeds[i] * -1;

			enemy.model_animation [animations [i].name].speed = animationsSpeeds [i] * enemy.speedFactor;
		}

		// Overrides the loop's duration-based speeds for clips 0, 1, 2 and 4 and leaves clip 3 at
		// the loop's value, so animations must hold at least five clips.
		animationsSpeeds[0] = (animationLoops * animations[0].length) / hitAnimLength;
        enemy.model_animation[animations[0].name].speed = animationsSpeeds[0] * enemy.speedFactor;

        animationsSpeeds[1] = (animationLoops * animations[1].length) / hitGroundAnimLength;
        enemy.model_animation[animations[1].name].speed = animationsSpeeds[1] * enemy.speedFactor;

        // The stand clip plays animationLoops times over the stand-up window, the last 40% of
        // duration.
        animationsSpeeds[2] = (animationLoops * animations[2].length) / (duration * (1-standAnimePoint));
        enemy.model_animation[animations[2].name].speed = animationsSpeeds[2] * enemy.speedFactor;

        // Clip 4 ignores animationLoops and plays exactly once over airHitAnimLength.
        animationsSpeeds[4] = animations[4].length / airHitAnimLength;
        enemy.model_animation[animations[4].name].speed = animationsSpeeds[4] * enemy.speedFactor;

        PlayStartAnim();

		foreach (ParticleSystem e in particles) {

			if (autoPlaceParticles) {

				e.transform.position = enemy.transform.position;
				e.transform.rotation = Quaternion.LookRotation (upDir, moveDir);
				e.transform.parent = transform;

			}

			e.Clear ();

			e.Simulate (0.0005f, true);
			e.Play ();

		}
		foreach (EnemyAttack e in attacks) {

			e.enabled = true;
			e.SetAttack (enemy);
		}

	}

    public void PlayStartAnim()
    {
        if (CheckGround())
        {
            if (enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
            {

                enemy.model_animation.CrossFadeQueued(animations[0].name, crossFadeSpeed * (1 / enemy.speedFactor), QueueMode.CompleteOthers);
            }
            else
            {

                enemy.model_animation.CrossFade(animations[0].name, crossFadeSpeed * (1 / enemy.speedFactor));

            }
        }
        else
        {
            // In the air only clip 4 is used, and it is started only when not already playing, so
            // a repeat air hit does not restart it.
            if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[4].name))
            {
                enemy.model_animation.CrossFade(animations[4].name, crossFadeSpeed * (1 / enemy.speedFactor));

            }

        }
    }

	public override void AwakeBehaviour(){

	}

	public override void SetBehaviour(){
		
		DeActivateBlockers ();
        // The push starts at full pushBackSpeed and is applied at once, before the first update.
        currentPushback = pushBackSpeed;
        moveDir -= Vector3.Project(moveDir, currentNormal);
		moveDir.Normalize ();
		enemy.RigidBody.velocity = -moveDir * currentPushback * enemy.speedFactor;
		// Starting negative lifts the body along gravityVector for the first frames before the
		// fall takes over.
		currentFall = -upwardsSpeed;

        enemy.AddModifier(knockDown_Forced_Modifier);

	}

	// Hit States
	public override void UpdateBehaviour(){
        if (activeState)
        {
            // Keeps integrating while airborne, or while still rising even if the ground check
            // passes, so the launch is not cut off at once.
            if (CheckGround() == false || currentFall < 0)
            {
                // With upwardsSpeed 2 and fallAcceleration 35 the rise ends after about 2/35 ≈
                // 0.057 s at speedFactor 1, then the fall builds toward the fallSpeed cap.
                currentFall += fallAcceleration * Time.deltaTime * enemy.speedFactor;
                // OrthoNormalize normalizes enemy.gravityVector in place and makes moveDir unit
                // length and perpendicular to it, keeping the pushback horizontal.
                Vector3.OrthoNormalize(ref enemy.gravityVector, ref moveDir);

                if (currentFall > fallSpeed)
                {
                    currentFall = fallSpeed;
                }

            }
            else
            {
                // On the ground, moveDir is kept perpendicular to the ground normal instead, and
                // the fall stops.
                Vector3.OrthoNormalize(ref currentNormal, ref moveDir);
                currentFall = 0;
            }

            // Exponential decay: each frame scales the push by 1 - pushBackDrag*dt*speedFactor,
            // which is 0.8 with drag 10 and a 0.02 s frame; a frame long enough to overshoot would
            // go negative, hence the clamp.
            currentPushback -= currentPushback * pushBackDrag * Time.deltaTime * enemy.speedFactor;

            if (currentPushback < 0)
            {
                currentPushback = 0;
            }

            // Pushback away from moveDir plus the vertical term; while currentFall is negative the
            // second term points along gravityVector.
            enemy.RigidBody.velocity = -moveDir * currentPushback * enemy.speedFactor - enemy.gravityVector * currentFall * enemy.speedFactor;
        }
	}

	public override void UpdateAnimation(){

        if (activeState)
        {
            // While airborne and still rising, clip 3 plays unless clip 3, 0 or 4 is already
            // running, so the hit clips are not cut short.
            if (CheckGround() == false && currentFall <= 0)
            {
                if (
                enemy.model.GetComponent<Animation>().IsPlaying(animations[3].name) == false &&
                enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name) == false &&
                enemy.model.GetComponent<Animation>().IsPlaying(animations[4].name) == false)

                {

                    enemy.model.GetComponent<Animation>().CrossFade(animations[3].name, crossFadeSpeed * (1 / enemy.speedFactor));

                }


            }

            else
            {
                // Hit Ground Start Anim;
                if (currentTimeInOperation / duration > Time.deltaTime && currentTimeInOperation / duration < standAnimePoint)
                {
                    if (enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name) == false)
                    {
                        // The blend lasts a third of hitGroundAnimLength, shortened as speedFactor
                        // grows.
                        enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, (hitGroundAnimLength / 3) * (1 / enemy.speedFactor));
                    }

                }
                // Stand Up Anime
                else
                {
                    if (currentTimeInOperation / duration >= standAnimePoint)
                    {
                        if (enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name) == false)
                        {
                            // The blend lasts a third of the stand window: duration 3 gives a 1.2
                            // s window starting at 1.8 s and a 0.4 s crossfade.
                            enemy.model.GetComponent<Animation>().CrossFade(animations[2].name, ((duration * (1 - standAnimePoint)) / 3) * (1 / enemy.speedFactor));
                        }
                    }

                }
            }
        }

    }

    public override void HitByAttack()
    {
        // An airborne hit resets the timer, so the knockdown timeline and the stand-up point start
        // over; a grounded hit keeps the current timing.
        if(!CheckGround())
            currentTimeInOperation = 0;

        PlayStartAnim();
    }


    public override void GroundCollision (Collision collision)
	{

		// Ground normal sampled from the body position to half a unit along its up.
		Vector3 tempNormal = GetGroundNormal (base.transform.position, base.transform.position + base.transform.up/2);

		// Each contact overwrites the result, so the last contact in the list decides.
		foreach(ContactPoint p in collision.contacts) {

			if (Vector3.Angle(p.normal, enemy.gravityVector) <= maxSlope)
			{

                upDir = tempNormal;
				currentNormal = tempNormal;
				// A walkable contact ends the fall; a steep one falls back to gravityVector as the
				// up direction and leaves the fall running.
				currentFall = 0;

			}else
            {
                upDir = enemy.gravityVector;
				currentNormal = enemy.gravityVector;
			}

		}
	}

	public override void GroundCollisionStay(Collision collision)
	{

		Vector3 tempNormal = GetGroundNormal ( base.transform.position,  base.transform.position + base.transform.up/2);

		foreach(ContactPoint p in collision.contacts) {

			// Unlike entry, a walkable contact here only refreshes the normal and leaves
			// currentFall untouched; steep contacts change nothing.
			if (Vector3.Angle(p.normal, enemy.gravityVector) <= maxSlope)
			{
				
				upDir = tempNormal;
				currentNormal = tempNormal;
			}

		}

	}

	public override float ValueState(){

	
        return 0;

	}


    public override void EndBehaviour()
    {
        enemy.RemoveModifier(knockDown_Forced_Modifier);

        ActivateBlockers();

    }
}
