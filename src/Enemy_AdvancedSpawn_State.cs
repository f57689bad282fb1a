/*
 * Spawn state that sets the rigidbody's gravity use from usesGravity on exit.
 */
using UnityEngine;

public class Enemy_AdvancedSpawn_State : Enemy_AdvancedState
{
    public bool usesGravity = false;

    public override void EndBehaviour()
    {
        base.EndBehaviour();
        enemy.RigidBody.useGravity = usesGravity;
    }
}
