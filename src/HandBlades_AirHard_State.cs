/*
 * Hand-blade air attack that flies the player toward a chosen enemy, or away from gravity when
 * none is found. SetTarget picks the direction from stick input and nearby enemies. Movement keeps
 * that direction without flattening or steering, and the drawn model turns smoothly toward it.
 * Landing switches to fall recovery, and enemy contact deals the first attack's damage at any
 * time.
 */
using UnityEngine;

public class HandBlades_AirHard_State : ChampionshipGloves_AirAttack_State
{
    float directionIntSpeed = 10;

    public override void UpdateMovement()
    {
        if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * (UpgradeValue<float>)(duration))
        {
            CharacterState.player.SetFall();
        }

        // moveDir is not flattened against the normal here, so the height in the aim from
        // SetTarget stays in the flight.
        moveDir.Normalize();

        Vector3 tempVector = CharacterState.player.currentNormal - Vector3.Project(moveDir, CharacterState.player.currentNormal);
        upDir = tempVector.normalized;

        CharacterState.player.RigidBody.velocity = Vector3.zero;


        CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / (UpgradeValue<float>)(duration)) * movementSpeedHorizontal * CharacterState.player.speedFactor
                    + CharacterState.player.currentNormal
                    * movementCurveVertical.Evaluate(currentTimeInOperation / (UpgradeValue<float>)(duration)) * movementSpeedVertical * CharacterState.player.speedFactor;
    }
    
    public override void LateUpdateDraw()
    {
        CharacterState.player.model.position = CharacterState.player.transform.position
                        + CharacterState.player.transform.up * verticalOffset;
        Vector3 tempForward = CharacterState.player.transform.forward;
        Vector3 tempUp = CharacterState.player.transform.up;

        // The Slerp factor per frame is deltaTime times speed factor times directionIntSpeed; for
        // example, 0.016 by 1 by 10 turns the model 16 percent of the way each frame.
        CharacterState.player.model.rotation = Quaternion.Slerp(previousRot, Quaternion.LookRotation(moveDir
                , upDir)
                , Time.deltaTime * CharacterState.player.speedFactor * directionIntSpeed);
        previousRot = CharacterState.player.model.rotation;
    }

    protected override void SetTarget()
    {
        target = null;
        bool checkInp = false;
        if (checksInput)
        {
            Vector3 axisInput = GameInput.GetAxisInput(CharacterState.player.currentNormal);
            if (axisInput.magnitude > GameInput.comboDeadZone)
            {
                moveDir = axisInput;
                moveDir.Normalize();
                checkInp = true;
            }
        }

        if (autoTracks)
        {
            // With input, the enemy with the smallest angle to the stick direction below
            // targetAngle wins. Without input, the angle limit doubles and the nearest enemy
            // inside it wins. The distance limit starts at twice the search radius, so the first
            // enemy in the cone always passes.
            Collider[] hitColliders = Physics.OverlapSphere(CharacterState.player.transform.position, targetDistance, CharacterState.player.enemy_LayerMask);

            float tempAngle = targetAngle;
            float tempDistance = targetDistance * 2;
            if (!checkInp)
            {
                tempAngle = targetAngle * 2;
            }

            foreach (Collider c in hitColliders)
            {
                float tempA = Vector3.Angle(c.transform.position - transform.position, moveDir);
                float tempD = Vector3.Distance(c.transform.position, transform.position);

                if (checkInp && tempA < tempAngle && c.gameObject.GetComponent<Enemy_CharacterController>())
                {
                    tempAngle = tempA;
                    target = c.gameObject.GetComponent<Enemy_CharacterController>();
                }
                else if (!checkInp)
                {
                    if (tempD <= tempDistance && tempA < tempAngle && c.gameObject.GetComponent<Enemy_CharacterController>())
                    {
                        tempDistance = tempD;
                        target = c.gameObject.GetComponent<Enemy_CharacterController>();
                    }
                }
            }

            if (target != null)
            {
                // Aims half a unit along the target's up axis above its origin.
                moveDir = target.transform.position - transform.position + target.transform.up / 2;
                moveDir.Normalize();
            }
            else
            {
                // With no target, the player flies against gravity. Without autoTracks, moveDir
                // stays as set by input or by the previous state.
                moveDir = - CharacterState.player.gravityVector;
            }
        }
    }
    public override void GroundCollision(Collision collision)
    {
        if (CheckGround())
        {
            CharacterState.player.SetFallRecovery();
        }
    }

    public override void EnemyCollision(Collision collision)
    {
        // Needs at least one attack; unlike the slam, there is no time check.
        if(attacks[0].CheckEnemyAtCollision(0))
        {
            attacks[0].DoDamage(0);
        }
    }
}
