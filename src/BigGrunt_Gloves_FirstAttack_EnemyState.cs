/*
 * Runs a lunging punch. On entry it aims at the first object tagged Player. Each frame it turns
 * moveDir toward that player within the ground plane and holds the body still until 66% of
 * duration. It then drives the rigidbody forward until 90% and spawns one weapon trail at the 66%
 * mark. EndBehaviour stops that trail's emission, and SetNextState chains into secondAttack when
 * one is assigned, otherwise back to walking.
 */
using UnityEngine;
using System;

public class BigGrunt_Gloves_FirstAttack_EnemyState : EnemyState
{

    float rotationSpeed = 50;
    public float speed = 7f;
    public GameObject trail;
    GameObject currentTrail;
    public EnemyState secondAttack;

    public override void InitializeBehaviour()
    {

        enemy = transform.parent.GetComponent<Enemy_CharacterController>();

    }

	public override void SetBehaviour(){

        DeActivateBlockers();
        upDir = enemy.gravityVector;
        // Takes the first object tagged Player; if there is none, indexing [0] throws.
        target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
        moveDir = transform.forward;

	}

	public override void UpdateBehaviour(){

        if (activeState)
        {
            Vector3 tempDir = target.position - transform.position;
            // Removes the component along currentNormal so the chase direction lies in the ground
            // plane.
            tempDir -= Vector3.Project(tempDir, currentNormal);

            // The turn rate is degrees per second converted to radians: 50/360*2π ≈ 0.87 rad/s, so
            // at speedFactor 1 and a 0.02 s frame moveDir turns at most about 0.017 rad, and the 0
            // keeps its length unchanged.
            moveDir = Vector3.RotateTowards(moveDir, tempDir, rotationSpeed / 360 * (float)Math.PI * 2 * enemy.speedFactor * Time.deltaTime, 0);
            float angleDiference = (0.3f - Vector3.Angle(moveDir, tempDir) / 360) * 2;
            if (angleDiference < 0)
                angleDiference = 0;

            // With duration 1.5 the lunge runs from 0.99 s to 1.35 s; outside that window velocity
            // is zeroed every frame.
            if(currentTimeInOperation > duration * 0.66f && currentTimeInOperation < duration * 0.9f)
                enemy.RigidBody.velocity = moveDir * speed * enemy.speedFactor;
            else
                enemy.RigidBody.velocity = Vector3.zero;

            // The currentTrail check makes the spawn happen once, not on every frame past the
            // mark.
            if (currentTimeInOperation > duration * 0.66f && !currentTrail)
            {
                currentTrail = Instantiate(trail);

                currentTrail.transform.parent = trail.transform.parent; ;
                currentTrail.transform.position = trail.transform.position;
                currentTrail.transform.rotation = trail.transform.rotation;

                currentTrail.GetComponent<WeaponTrail>().StartTrail();
            }
        }

	}

	public override float ValueState(){

        if (enemy && enemy.isInCamera())
        {
            bool b = false;

            foreach (EnemyAttack e in attacks)
            {

                // Any attack whose reach check succeeds counts.
                b |= e.CheckPlayerAtCollision();

            }

            if (b)
            {

                return UnityEngine.Random.Range(standardValuation / 2, standardValuation);

            }

        }

		return 0;
	}

	public override void EndBehaviour(){

        ActivateBlockers();

        if (currentTrail)
            currentTrail.GetComponent<WeaponTrail>().emit = false;
	}

    public override void SetNextState()
    {

        if (secondAttack)
        {
            enemy.SetState(secondAttack);
        }
        else
        {
            enemy.SetWalk();
        }

    }
}
