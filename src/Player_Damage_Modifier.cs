/*
 * Lowers the player's three hit resistances by damageAmm while active and recolors every mesh
 * renderer under the player with modColor on each update. On end it restores the resistances and
 * sets the renderers back to white.
 */
using UnityEngine;

public class Player_Damage_Modifier : Player_Modifier
{
    public int damageAmm = 2;
    public Color modColor = Color.white;

    public override void DoInit(Player_CharacterController player)
    {
        player.physicalHitResistance = player.physicalHitResistance - damageAmm;
        player.plasmaHitResistance = player.plasmaHitResistance - damageAmm;
        player.electricalHitResistance = player.electricalHitResistance - damageAmm;
    }
    public override void DoUpdate(Player_CharacterController player)
    {
        var renderers = player.GetComponentsInChildren<MeshRenderer>();
        foreach (var renderer in renderers)
        {
            // Renderer.material hands back a per-renderer material instance, so the tint does not
            // change a shared material that other objects use.
            renderer.material.color = modColor;
        }
    }

    public override void DoEnd(Player_CharacterController player)
    {
        player.physicalHitResistance = player.physicalHitResistance + damageAmm;
        player.plasmaHitResistance = player.plasmaHitResistance + damageAmm;
        player.electricalHitResistance = player.electricalHitResistance + damageAmm;
        var renderers = player.GetComponentsInChildren<MeshRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.material.color = Color.white;
        }
    }
}
