using UnityEngine;

/// <summary>
/// Slash's walk when the cinematics drive him. Both switches are static, set by the SlashSet
/// event, and hold until it sets them again: SlashStatic lets Slash walk at all (while false he
/// stands where he is and only falls), and TargetsEnemies sends him after the nearest other enemy
/// instead of the player.
/// </summary>
public class Slash_WalkState : Enemy_AdvancedState
{
    public static bool SlashStatic = true;
    public static bool TargetsEnemies = false;

    protected override void SetTarget()
    {
        if (!TargetsEnemies)
        {
            base.SetTarget();
            return;
        }

        target = NearestEnemy();
        if (target)
        {
            targetDir = target.position - transform.position;
        }
    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();
        if (!SlashStatic)
        {
            // Only the motion along the ground normal (falling) is kept.
            enemy.RigidBody.velocity = Vector3.Project(enemy.RigidBody.velocity, currentNormal);
        }
    }

    private Transform NearestEnemy()
    {
        Transform nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (Enemy_CharacterController other in FindObjectsOfType<Enemy_CharacterController>())
        {
            if (other == enemy || other.currentHealth <= 0)
            {
                continue;
            }
            float distance = (other.transform.position - transform.position).sqrMagnitude;
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = other.transform;
            }
        }
        return nearest;
    }
}
