using UnityEngine;

/// <summary>
/// Keeps the enemy uninterruptible for the state that added it; EnemyState.EndState removes it.
/// autoKill is set so removing it destroys the component.
/// </summary>
public class Enemy_StateUninterruptibility_Modifier : Enemy_Modifier
{
    public override void DoInit(Enemy_CharacterController enemy)
    {
        enemy.interruptible = false;
        autoKill = true;
    }

    public override void DoUpdate(Enemy_CharacterController enemy)
    {
        enemy.interruptible = false;
    }

    public override void DoEnd(Enemy_CharacterController enemy)
    {
        enemy.interruptible = true;
    }
}
