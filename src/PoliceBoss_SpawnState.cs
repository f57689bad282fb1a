/*
 * Spawn state that publishes the boss transform and holds the boss still at normal speed for one
 * play of its first animation, then restores its speed factor and turns gravity off.
 */
using UnityEngine;

public class PoliceBoss_SpawnState : Enemy_AdvancedState {

    private float originalspeefactor;
    public static Transform bossTransform;

    public override void SetAdvancedState() {
        bossTransform = enemy.transform;

        duration = animations[0].length;
        animationsSpeeds[0] = 1;

        // Saved so EndAdvanceState can restore it after the spawn forces 1.
        originalspeefactor = enemy.speedFactor;

        enemy.speedFactor = 1;

        base.SetAdvancedState();
    }

    public override void EndAdvanceState()
    {
        enemy.RigidBody.useGravity = false;
        enemy.speedFactor = originalspeefactor;
        base.EndAdvanceState();
    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();

        enemy.RigidBody.velocity = Vector3.zero;
        ((PoliceBoss_Enemy) enemy).CleanDeadEnemies();
    }
}
