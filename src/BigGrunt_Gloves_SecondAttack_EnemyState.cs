/*
 * Runs a follow-up punch that works like the first one but turns faster. It aims at the first
 * Player-tagged object and steers moveDir toward it within the ground plane. It drives the
 * rigidbody from 30% of duration to the end and spawns one weapon trail at the 30% mark. It
 * returns a fixed negative valuation, and when it finishes it chains to its own secondAttack if
 * one is assigned, otherwise it walks.
 */
using UnityEngine;
using System;

public class BigGrunt_Gloves_SecondAttack_EnemyState : EnemyState
{

    float rotationSpeed = 250;
    public float speed = 7f;
    float timeToCheck = 0.5f;
    float timeSinceCheck;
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
        target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
        moveDir = transform.forward;

	}

	public override void UpdateBehaviour(){

        if (activeState)
        {
            Vector3 tempDir = target.position - transform.position;
            tempDir -= Vector3.Project(tempDir, currentNormal);

            // 250/360*2π ≈ 4.36 rad/s, five times the first punch's turn rate, so the punch tracks
            // a moving player much more tightly.
            moveDir = Vector3.RotateTowards(moveDir, tempDir, rotationSpeed / 360 * (float)Math.PI * 2 * enemy.speedFactor * Time.deltaTime, 0);
            float angleDiference = (0.3f - Vector3.Angle(moveDir, tempDir) / 360) * 2;
            if (angleDiference < 0)
                angleDiference = 0;


            // With duration 1 the enemy is held still until 0.3 s, then moves until the state
            // ends.
            if (currentTimeInOperation > duration * 0.3f &&  currentTimeInOperation < duration)
                enemy.RigidBody.velocity = moveDir * speed * enemy.speedFactor;
            else
                enemy.RigidBody.velocity = Vector3.zero;

            // The null check on currentTrail keeps this to a single spawn once the 30% mark has
            // passed.
            if (currentTimeInOperation > duration * 0.3f && !currentTrail)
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

        // A fixed value below the 0 that the other states here return when they don't apply.
        return -1;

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
