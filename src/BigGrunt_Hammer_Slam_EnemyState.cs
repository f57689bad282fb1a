/*
 * Runs an in-place hammer slam. Every frame velocity is zeroed while moveDir turns toward the
 * first Player-tagged object within the ground plane at 50 degrees per second. A weapon trail is
 * spawned at half of duration and its emission is stopped after 70%. It is rated like the first
 * punch, by whether any attack's reach check finds the player while the enemy is on camera. enemy
 * must already be assigned when SetBehaviour runs, since it reads gravityVector from it.
 */
using UnityEngine;
using System;

// -- Script BigGrunt_Hammer_Slam
public class BigGrunt_Hammer_Slam_EnemyState : EnemyState
{

    public GameObject trail;
    GameObject currentTrail;
    float rotationSpeed = 50;

    public override void AwakeBehaviour(){

	}

	public override void SetBehaviour(){

        upDir = enemy.gravityVector;
        target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
        moveDir = transform.forward;

	}

	public override void UpdateBehaviour(){

        if (activeState)
        {
            // Zeroed every frame, so the slam never moves the body.
            enemy.RigidBody.velocity = Vector3.zero;

            Vector3 tempDir = target.position - transform.position;
            tempDir -= Vector3.Project(tempDir, currentNormal);

            moveDir = Vector3.RotateTowards(moveDir, tempDir, rotationSpeed / 360 * (float)Math.PI * 2 * enemy.speedFactor * Time.deltaTime, 0);
            float angleDiference = (0.3f - Vector3.Angle(moveDir, tempDir) / 360) * 2;
            if (angleDiference < 0)
                angleDiference = 0;

            // (2*duration)/4 is half the duration; with duration 2 the trail appears at 1 s.
            if (currentTimeInOperation > (2* duration) / 4 && !currentTrail)
            {
                currentTrail = Instantiate(trail);

                currentTrail.transform.parent = trail.transform.parent; ;
                currentTrail.transform.position = trail.transform.position;
                currentTrail.transform.rotation = trail.transform.rotation;

                currentTrail.GetComponent<WeaponTrail>().StartTrail();
            }
            else
            {
                // Once the trail exists the spawn test fails and this branch runs; past 3.5/5 =
                // 70% of duration, 1.4 s when duration is 2, emission stops.
                if (currentTimeInOperation > (3.5f * duration) / 5 && currentTrail)
                {
                    currentTrail.GetComponent<WeaponTrail>().emit = false;
                }
            }
        }

	}

	public override float ValueState(){

        if (enemy && enemy.isInCamera())
        {
            bool b = false;

            // As with the first punch, any attack whose reach check succeeds counts.
            foreach (EnemyAttack e in attacks)
            {

                b |= e.CheckPlayerAtCollision();

            }

            if (b)
            {

                return UnityEngine.Random.Range(standardValuation / 2, standardValuation);

            }

        }

        return 0;

	}

  
	/// <summary>
	/// Stops emission again in case the state ends before the 70% mark.
	/// </summary>
	public override void EndBehaviour(){

        if (currentTrail)
            currentTrail.GetComponent<WeaponTrail>().emit = false;
	}
}
