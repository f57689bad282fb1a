/*
 * Glove air attack that carries launched enemies along with the player. Movement steers toward the
 * target and sets velocity from two curves over the normalized attack time. Past the cancel point,
 * the player may drop into a fall if not grounded. Each hit on an airborne, launchable enemy, or
 * on any launchable enemy when forcedMoveEnemy is set, gives it an Enemy_SnapToPosition_Modifier.
 * The modifier holds the enemy at an offset point for the rest of the attack plus a short delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChampionshipGloves_AirAttack_State : ChampionshipGloves_StandardAttack_State {
    /// <summary>
    /// Modifiers touched during the current attack, each stored once; SetAttack resets the list.
    /// </summary>
    List<Enemy_SnapToPosition_Modifier> enemiesInAttack;

    public Vector3 enemyPosition;

    public bool hasToBeFirst;
    public bool forcedMoveEnemy;

    public float enemyAirDelay = 0.2f;

    public override void SetAttack()
    {
        base.SetAttack();
        enemiesInAttack = new List<Enemy_SnapToPosition_Modifier>();
    }

    public override void UpdateMovement()
    {
        // The player falls only when airborne, goesIntoFall is set and the elapsed time passes
        // cancelPoint of the duration; for example, cancelPoint 0.5 of 0.4 seconds gives 0.2
        // seconds.
        if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * (UpgradeValue<float>)(duration))
        {
            CharacterState.player.SetFall();
        }
        if (target != null)
        {
            // Turns toward the target by at most maximumRotation radians per second, scaled by the
            // player's speed factor.
            moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position,
                maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1);
        }
        moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
        moveDir.Normalize();

        CharacterState.player.RigidBody.velocity = Vector3.zero;


        CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / (UpgradeValue<float>)(duration)) * movementSpeedHorizontal * CharacterState.player.speedFactor
                    + CharacterState.player.currentNormal
                    * movementCurveVertical.Evaluate(currentTimeInOperation / (UpgradeValue<float>)(duration)) * movementSpeedVertical * CharacterState.player.speedFactor;
    }
    public override void EndBehaviour()
    {
        if (target != null && Vector3.Distance(target.transform.position, transform.position) < targetDistance)
        {
            moveDir = target.transform.position - transform.position;
        }
        base.EndBehaviour();
    }

    public override int AttackHit(Enemy_CharacterController enemy)
    {
        if (!enemy.invulnerable)
        {
            if (!enemy.currentState.CheckGround() || forcedMoveEnemy)
            {
                if (enemy.canBeLaunchedIntoAir)
                {
                    if (enemy.GetComponent<Enemy_SnapToPosition_Modifier>())
                    {
                        // Hold time is what is left of the attack plus enemyAirDelay; for example,
                        // duration 0.5, elapsed 0.3 and delay 0.2 give 0.4 seconds.
                        enemy.GetComponent<Enemy_SnapToPosition_Modifier>().Set((UpgradeValue<float>)(duration) - currentTimeInOperation + enemyAirDelay);
                        enemy.GetComponent<Enemy_SnapToPosition_Modifier>().InitializeModifier(enemy);
                        if (!enemiesInAttack.Contains(enemy.GetComponent<Enemy_SnapToPosition_Modifier>()))
                        {
                            enemiesInAttack.Add(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
                        }
                        // The snap point is the enemy's current position, plus enemyPosition
                        // turned into the enemy's local axes, plus a random offset of up to one
                        // unit.
                        enemy.GetComponent<Enemy_SnapToPosition_Modifier>().position = enemy.transform.position
                                    + enemy.transform.TransformDirection(enemyPosition)
                                    + Random.insideUnitSphere;
                        enemy.GetComponent<Enemy_SnapToPosition_Modifier>().upDirection = CharacterState.player.currentNormal;
                    }
                    else
                    {
                        enemy.gameObject.AddComponent<Enemy_SnapToPosition_Modifier>();
                        enemy.GetComponent<Enemy_SnapToPosition_Modifier>().Set((UpgradeValue<float>)(duration) - currentTimeInOperation + enemyAirDelay);
                        enemy.AddModifier(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
                        if (!enemiesInAttack.Contains(enemy.GetComponent<Enemy_SnapToPosition_Modifier>()))
                        {
                            enemiesInAttack.Add(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
                        }
                        enemy.GetComponent<Enemy_SnapToPosition_Modifier>().position = enemy.transform.position
                                    + enemy.transform.TransformDirection(enemyPosition)
                                    + Random.insideUnitSphere;
                        enemy.GetComponent<Enemy_SnapToPosition_Modifier>().upDirection = CharacterState.player.currentNormal;
                    }
                }
            }
        }
        // Damage goes through statePart whether or not the enemy was launched.
        return statePart.AttackHit(enemy);
    }
}
