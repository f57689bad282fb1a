/*
 * Holds one static CollectiblePart selection, shared by all callers and kept across scene loads.
 */
using UnityEngine;

public class CharacterLoader: MonoBehaviour
{
    public static CollectiblePart SelectedCharacter;
}
