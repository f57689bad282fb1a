/*
 * Attack state that only bids for selection when the enemy is on camera, grounded unless fall
 * checks are off, and an attack can reach the player; when tracking it paths toward the level's
 * target.
 */
using System;
using UnityEngine;

public class Enemy_AdvancedAttack : Enemy_AdvancedState
{
    /// <summary>
    /// A valid bid is random between a third of standardValuation and its full value.
    /// </summary>
    public override float ValueState()
    {
        if (enemy && enemy.isInCamera())
        {
            if (!checkAgainstFalls || CheckGround())
            {
                bool valued = false;
                // Because |= does not short-circuit, every attack's reach check runs.
                foreach (EnemyAttack a in attacks)
                {
                    // Any attack whose reach check succeeds marks the state as valued.
                    valued |= a.CheckPlayerAtCollision();
                }
                if (valued)
                {
                    return UnityEngine.Random.Range(standardValuation * 0.333f, standardValuation);
                }
                else
                {
                    return 0;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Target is cleared first, so it stays null unless tracking finds one.
    /// </summary>
    protected override void SetTarget()
    {
        target = null;
        if (isTracking)
        {
            enemy.EvaluatePathfinding(Time.deltaTime);
            target = Level_Controller.targetPos;
            if (target)
            {
                targetDir = target.position - transform.position;
            }
        }
    }
}
