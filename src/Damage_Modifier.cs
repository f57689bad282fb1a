/*
 * Doubles the player's physical, plasma and electrical hit resistances when the modifier starts
 * and halves them when it ends, so each DoInit needs one matching DoEnd to restore the values.
 */
using UnityEngine;

public class Damage_Modifier : Player_Modifier
{

    public override void DoInit(Player_CharacterController player)
    {
        player.physicalHitResistance = player.physicalHitResistance * 2;
        player.plasmaHitResistance = player.plasmaHitResistance * 2;
        player.electricalHitResistance = player.electricalHitResistance * 2;
    }

    public override void DoEnd(Player_CharacterController player)
    {
        player.physicalHitResistance = player.physicalHitResistance / 2;
        player.plasmaHitResistance = player.plasmaHitResistance / 2;
        player.electricalHitResistance = player.electricalHitResistance / 2;
    }
}
