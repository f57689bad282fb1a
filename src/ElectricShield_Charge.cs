/*
 * Charge attack for the electric shield: when the attack ends it arms the shield's damaging block,
 * then moves the player to nextState if one is assigned, otherwise to falling.
 */
using UnityEngine;

public class ElectricShield_Charge : CharacterAttackState
{
    public ElectricShield_Controller shield;

    public CharacterState nextState;

    public override void EndAttack()
    {
        shield.ActivateBlockDamage();
    }

    public override void SetEndState()
    {
        if (nextState != null)
        {
            player.SetState(nextState);
        }
        else
        {
            player.SetFall();
        }
    }
}
