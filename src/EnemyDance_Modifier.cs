/*
 * Makes an enemy dance: whenever it is walking, it is switched into the dance state. If the
 * modifier ends while the enemy is dancing, the enemy returns to walking.
 */
using System;
using UnityEngine;

public class EnemyDance_Modifier : Enemy_Modifier
{
    public EnemyState danceState;
    public override void DoInit(Enemy_CharacterController enemy)
    {
        // Without a dance clip, the state keeps the animations it already has. With one, the state
        // gets that single clip at normal speed and the clip is registered on the model under its
        // own name.
        if (enemy.danceAnim != null)
        {
            danceState.animations = new AnimationClip[1];
            danceState.animations[0] = enemy.danceAnim;
            danceState.animationsSpeeds = new float[1];
            danceState.animationsSpeeds[0] = 1.0f;
            enemy.model_animation.AddClip(enemy.danceAnim, enemy.danceAnim.name);
        }
    }
    public override void DoUpdate(Enemy_CharacterController enemy)
    {
        if (enemy.currentState.type == EnemyState.StateType.WALK && enemy.currentState != danceState)
        {
            enemy.SetState(danceState);
        }
    }

    public override void DoEnd(Enemy_CharacterController enemy)
    {
        //setting state to walk if the state of this modifier was the current state when ended
        if (enemy.currentState == danceState)
        {
            enemy.SetWalk();
        }

    }
}
