using UnityEngine;

/// <summary>
/// Slows the enemy by slowFactor for slowLength seconds. Adding it again while it runs restarts
/// its time without slowing twice.
/// </summary>
public class Enemy_SlowDown_Modifier : Enemy_Modifier
{
    public float slowFactor = 0.5f;
    public float slowLength = 2f;

    /// <summary>
    /// The factor currently multiplied into the enemy's speed, 1 while not applied.
    /// </summary>
    private float appliedFactor = 1f;

    public override void DoInit(Enemy_CharacterController enemy)
    {
        modifierLength = slowLength;
        enemy.speedFactor = enemy.speedFactor / appliedFactor * slowFactor;
        appliedFactor = slowFactor;
    }

    public override void DoEnd(Enemy_CharacterController enemy)
    {
        enemy.speedFactor = enemy.speedFactor / appliedFactor;
        appliedFactor = 1f;
    }
}
