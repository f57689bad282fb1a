/*
 * Keeps the player invulnerable while it runs and blinks the model's mesh renderers. The sine of
 * 2π·time/blinkPeriod is negative during the second half of each period, so with a period of 0.1
 * the model is hidden from 0.05 to 0.1. The list holds renderers hidden at the last toggle, so
 * DoEnd can re-enable any that are no longer under the model before the modifier destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExternalInvulneravility_Modifier : Player_Modifier {
    private List<Renderer> list;
    public float blinkPeriod = 0.1f;

    public override void DoInit(Player_CharacterController player)
    {
        player.invulnerable = true;
        list = new List<Renderer>();
    }

    public override void DoUpdate(Player_CharacterController player)
    {
        // This is set again every tick, so other code cannot clear it while the modifier runs.
        player.invulnerable = true;
        if (Mathf.Sin(2 * Mathf.PI * (timeEllapsed / blinkPeriod)) < 0)
        {
            foreach (Renderer r in player.model.GetComponentsInChildren<MeshRenderer>())
            {
                r.enabled = false;
                if (!list.Contains(r)) list.Add(r);
            }
        } else
        {
            foreach (Renderer r in player.model.GetComponentsInChildren<MeshRenderer>())
            {
                r.enabled = true;
                if (list.Contains(r)) list.Remove(r);
            }
        }
        player.DisableUnusedWeaponsRenderers();
    }

    public override void DoEnd(Player_CharacterController player)
    {
        player.invulnerable = false;
        foreach (Renderer r in player.model.GetComponentsInChildren<MeshRenderer>())
        {
            r.enabled = true;
            if (list.Contains(r)) list.Remove(r);
        }
        foreach (Renderer r in list)
        {
            if (r) r.enabled = true;
        }
        player.DisableUnusedWeaponsRenderers();
        Destroy(this);
    }
}
