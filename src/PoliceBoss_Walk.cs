/*
 * Drives the police boss through repeating travel-then-hover cycles around the arena center.
 * FindNewPosition picks a destination and derives the travel time. UpdateBehaviour spends that
 * time steering toward the destination, pushing the rigidbody only after TimeToStartBoost. It then
 * faces the player target as an aggressive, interruptible state until maxIddleTime runs out. The
 * static lookForNewPosition flag is shared by every instance, so a destination is chosen on entry
 * only while it is set.
 */
using System;
using UnityEngine;

public class PoliceBoss_Walk : EnemyState
{

    public float minimumDistanceToPlayer = 3;
    public float timeToMove = 3;
    public float maxIddleTime = 10;
    public float TimeToStartBoost = 2;
    public float speed = 15;

    public float rotationSpeed = 0.5f;
    public float maximumRotationPerPosition = 90;

    [SerializeField]
    private float maxHeight = 7.5f;

    [SerializeField]
    private float minHeight = 5;

    [SerializeField]
    private float moveDistance = 25;

    [SerializeField]
    private AnimationCurve accelerationCurve;

    public static bool lookForNewPosition = true;

    private float evadeTimer;
    private Vector3 wantedPos;

    private Vector3 movementStartPos;
    private Vector3 moveVel;

    public override float ValueState() {
        return 1;
    }

    public override void SetBehaviour()
    {
        upDir = enemy.gravityVector;
        moveDir = transform.forward;

        enemy.canMove = true;
        canInterrupt = false;

        if (lookForNewPosition) {
            lookForNewPosition = false;
            FindNewPosition();
        }
    }

    public override void UpdateBehaviour()
    {
        if (!activeState) return;
        
        ((PoliceBoss_Enemy)enemy).CleanDeadEnemies();

        // Velocity is zeroed every frame and reassigned only during the boost window, so the boss
        // stops dead once the travel phase ends.
        enemy.RigidBody.velocity = Vector3.zero;

        Vector3 euler = transform.forward;

        Vector3 pos = enemy.transform.position;

        if (currentTimeInOperation > timeToMove)
        {
            Combat_Director.SetAggressive(enemy);
            // RotateTowards turns moveDir by at most rotationSpeed times speedFactor radians per
            // second and keeps its length.
            moveDir = Vector3.RotateTowards(moveDir, (Level_Controller.targetPos.position - pos).normalized, rotationSpeed * enemy.speedFactor * Time.deltaTime, 0);

            if (currentTimeInOperation > timeToMove + maxIddleTime)
            {
                FindNewPosition();
                currentTimeInOperation = 0;
                evadeTimer = 0;
            }

            canInterrupt = true;
        }
        else
        {
            Combat_Director.SetNotAggressive(enemy);
            moveDir = Vector3.RotateTowards(moveDir, (wantedPos - enemy.transform.position).normalized, rotationSpeed * enemy.speedFactor * Time.deltaTime, 0); ;

            if (currentTimeInOperation > TimeToStartBoost)
            {
                enemy.RigidBody.velocity = moveVel;
            }
        }
    }

    private void FindNewPosition()
    {

        // The offset from the center is flattened to the horizontal plane, then rotated by a
        // random angle of up to maximumRotationPerPosition degrees either way about world up.
        Vector3 directionFromCenter = enemy.transform.position - PoliceBossCenter.Transform.position;
        directionFromCenter -= Vector3.Project(directionFromCenter, Vector3.up);

        directionFromCenter = Quaternion.AngleAxis(UnityEngine.Random.Range(-maximumRotationPerPosition, maximumRotationPerPosition), Vector3.up) * directionFromCenter;
        wantedPos = PoliceBossCenter.Transform.position + directionFromCenter.normalized * moveDistance + Vector3.up * UnityEngine.Random.Range(-maxHeight / 2, maxHeight / 2);

        // Whatever the random height, y ends up inside the band from minHeight to maxHeight above
        // the center.
        wantedPos = new Vector3(wantedPos.x, Mathf.Clamp(wantedPos.y, PoliceBossCenter.Transform.position.y + minHeight, PoliceBossCenter.Transform.position.y + maxHeight), wantedPos.z);

        movementStartPos = enemy.transform.position;

        moveVel = (wantedPos - enemy.transform.position).normalized * speed;
        // Travel time plus the boost delay, which overwrites the public field: 30 units at speed
        // 15 gives 2 seconds, so timeToMove becomes 4 and velocity is applied from second 2 to
        // second 4.
        timeToMove = (wantedPos - enemy.transform.position).magnitude / moveVel.magnitude + TimeToStartBoost;
    }

    public override void UpdateAnimation()
    {
        if (activeState) {
            // Below 0.5 units per second the first clip plays, otherwise the second. Each clip is
            // cross-faded only when it is not already playing, so it is not restarted every frame.
            // Fade time scales inversely with speedFactor, so a speedFactor of 2 halves it.
            if (enemy.RigidBody.velocity.magnitude < 0.5f) {

                if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
                {
                    enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1 / enemy.speedFactor)); 
                }
            } else {

                if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)) {
                    enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / enemy.speedFactor));
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Color ogColor = Gizmos.color;

        Gizmos.color = Color.blue;

        // Draws the most recently planned path, from where the move started to the destination.
        Gizmos.DrawLine(movementStartPos, wantedPos);

        Gizmos.color = ogColor;
    }
}
