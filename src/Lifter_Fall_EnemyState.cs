/*
 * Fall state that switches the enemy to walking when set and always scores -1.
 */
using UnityEngine;

public class Lifter_Fall_EnemyState : EnemyState
{
    public override void SetBehaviour()
    {
        enemy.SetWalk();
    }

    public override float ValueState()
    {
        return -1f;
    }

}
