/*
 * Restores the player's health to its maximum on every update, then removes itself when it ends.
 */
using UnityEngine;


public class MaxLife_Modifier : Player_Modifier {


    public override void DoInit(Player_CharacterController player)
    {
    }

    public override void DoUpdate(Player_CharacterController player)
    {
        if (player.CurrentHealth<player.MaxHealth)
        {
            player.CurrentHealth = player.MaxHealth;
        }
    }

    public override void DoEnd(Player_CharacterController player)
    {
        Destroy(this);
    }
}
