using UnityEngine;

/// <summary>
/// Armour on an enemy: while holdKnockDown is set, blows that would knock the enemy down only stun
/// it (an UNBLOCKABLE blow still knocks it down), and the armour's weight scales the enemy's speed
/// through changeSpeedFactor. Its parts (Armor_Controller, BigGrunt_ShieldController) drive both.
/// </summary>
public class Enemy_Armored_Modifier : Enemy_Modifier
{
    public bool holdKnockDown = true;

    private float appliedSpeedFactor = 1f;
    private CombatSystem.Hit_Strength originalKnockedDownResistance;

    /// <summary>
    /// Replaces the factor applied earlier by this one, so repeated calls do not stack: with speed
    /// 1, 0.5 then 0.75 leaves the enemy at 0.75.
    /// </summary>
    public void changeSpeedFactor(Enemy_CharacterController enemy, float factor)
    {
        enemy.speedFactor = enemy.speedFactor / appliedSpeedFactor * factor;
        appliedSpeedFactor = factor;
    }

    public override void DoInit(Enemy_CharacterController enemy)
    {
        originalKnockedDownResistance = enemy.knockedDownResistance;
        DoUpdate(enemy);
    }

    public override void DoUpdate(Enemy_CharacterController enemy)
    {
        enemy.knockedDownResistance = holdKnockDown ? CombatSystem.Hit_Strength.UNBLOCKABLE : originalKnockedDownResistance;
    }

    public override void DoEnd(Enemy_CharacterController enemy)
    {
        enemy.knockedDownResistance = originalKnockedDownResistance;
        changeSpeedFactor(enemy, 1f);
    }
}
