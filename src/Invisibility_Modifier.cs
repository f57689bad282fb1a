using UnityEngine;

/// <summary>
/// Player effect: the player's model is drawn with transparentMaterial and enemies cannot target
/// the player, except while the player is in one of attackStates. Ending it restores the model's
/// materials and destroys the component.
/// </summary>
public class Invisibility_Modifier : Player_Modifier
{
    public CharacterState.StateType attackStates;
    public Material transparentMaterial;

    private Renderer[] renderers = new Renderer[0];
    private Material[][] originalMaterials = new Material[0][];

    public override void DoInit(Player_CharacterController player)
    {
        autoKill = true;
        player.untargetable = true;

        // Materials are swapped only once, so a second init does not store the transparent ones
        // as originals.
        if (transparentMaterial != null && renderers.Length == 0)
        {
            renderers = player.model.GetComponentsInChildren<Renderer>();
            originalMaterials = new Material[renderers.Length][];
            for (int i = 0; i < renderers.Length; i++)
            {
                originalMaterials[i] = renderers[i].sharedMaterials;
                Material[] transparent = new Material[originalMaterials[i].Length];
                for (int j = 0; j < transparent.Length; j++)
                {
                    transparent[j] = transparentMaterial;
                }
                renderers[i].sharedMaterials = transparent;
            }
        }
    }

    public override void DoUpdate(Player_CharacterController player)
    {
        // Attacking gives the player away for as long as the attack lasts.
        player.untargetable = !FlagsHelper.IsSet(attackStates, player.currentState.stateType);
    }

    public override void DoEnd(Player_CharacterController player)
    {
        player.untargetable = false;

        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i])
            {
                renderers[i].sharedMaterials = originalMaterials[i];
            }
        }
        renderers = new Renderer[0];
        originalMaterials = new Material[0][];
    }
}
