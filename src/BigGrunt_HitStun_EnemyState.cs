/*
 * Holds a stunned enemy in place. SetState replaces the usual entry: it resets the timer, runs
 * SetBehaviour and times each clip to duration. It then plays clip 0 if the enemy is grounded or
 * clip 1 if airborne, restarts the particles and re-arms the attacks. Each frame the body's
 * velocity is zeroed, and EndBehaviour turns the blockers back on.
 */
using UnityEngine;

// -- Script BigGrunt_HitStun
public class BigGrunt_HitStun_EnemyState : EnemyState
{

    public override void AwakeBehaviour(){

	}

	public override void SetState (Enemy_CharacterController en){

		animationsSpeeds = new float[animations.Length];

		enemy = en;

		groundLayerMask = enemy.groundLayerMask;
		inverseGroundLayerMask = enemy.inverseGroundLayerMask;

		currentTimeInOperation = 0;
		// SetBehaviour runs before the particle loop because that loop orients particles from the
		// upDir and moveDir it sets.
		SetBehaviour ();
		activeState = true;

		//animation speed = (animationLoops (quantidade de loops da animacao) * animationLenght (tamanho da animacao)) / duracao
		for (int i = 0; i < animations.Length; i++) {
			animationsSpeeds [i] = (animationLoops * animations [i].length) / duration;
			// Flips a negative speed, as from a negative loop count or duration, so the clip never
			// plays backwards.
			if (animationsSpeeds[i] < 0)
				animationsSpeeds[i] = animationsSpeeds[i] * -1;

			enemy.model_animation [animations [i].name].speed = animationsSpeeds [i] * enemy.speedFactor;
		}

		if (CheckGround ()) {
			// If the stun clip is already playing, a repeat stun queues a fresh copy to start
			// after the others finish, rather than crossfading into the running clip.
			if (enemy.model.GetComponent<Animation> ().IsPlaying (animations [0].name)) {
				
				enemy.model_animation.CrossFadeQueued (animations [0].name, crossFadeSpeed * (1/enemy.speedFactor), QueueMode.CompleteOthers);
			} else {
				
				enemy.model_animation.CrossFade (animations [0].name, crossFadeSpeed * (1/enemy.speedFactor));

			}
		} else {
            if (enemy.model.GetComponent<Animation> ().IsPlaying (animations [1].name)) {
				
				enemy.model_animation.CrossFadeQueued (animations [1].name, crossFadeSpeed * (1/enemy.speedFactor), QueueMode.CompleteOthers);
			} else {
				enemy.model_animation.CrossFade (animations [1].name, crossFadeSpeed * (1/enemy.speedFactor));

			}

		}

		foreach (ParticleSystem e in particles) {

			if (autoPlaceParticles) {

				e.transform.position = enemy.transform.position;
				// Particle forward points along upDir, with moveDir as its up.
				e.transform.rotation = Quaternion.LookRotation (upDir, moveDir);
				e.transform.parent = transform;

			}

			e.Clear ();

			// Clearing, then a restarting Simulate of almost no time, then Play makes each stun
			// replay the effect from its start.
			e.Simulate (0.0005f, true);
			e.Play ();

		}
		foreach (EnemyAttack e in attacks) {

			// Attacks are enabled and given this enemy on every entry.
			e.enabled = true;
			e.SetAttack (enemy);
		}

	}

	public override void SetBehaviour(){
		
		DeActivateBlockers ();
		upDir = enemy.gravityVector;
        target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
        moveDir = transform.forward;

	}

	public override void UpdateBehaviour(){
        if (activeState)
        {
            enemy.RigidBody.velocity = Vector3.zero;
        }
	}

	public override float ValueState(){

		return 0;

	}

	public override void EndBehaviour(){

		ActivateBlockers ();
	}

}
