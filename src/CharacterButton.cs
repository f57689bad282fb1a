using System;
using UnityEngine;

/// <summary>
/// One character of the character select grid. Selecting it shows the character on the holder
/// with its name and description (a question mark and the locked texts while it is not
/// available); pressing an available one makes it the character to play and runs the grid's
/// callback.
/// </summary>
public class CharacterButton : MonoBehaviour
{
    public MenuCharacterHolder holder;

    public MenuCharacterHolder.SelectableCharacter character;

    public UISprite sprite;

    public Texture2D lockedTexture;

    public UILabel descriptor;

    public UILabel aname;

    public Color c;

    public Action onSelected;

    private bool IsLocked
    {
        get { return !character.IsAvailable; }
    }

    /// <summary>
    /// The character's own icon, or the locked one.
    /// </summary>
    public void SetSprite()
    {
        sprite.spriteName = IsLocked ? lockedTexture.name : character.characterPart.indicatorTexture.name;
    }

    /// <summary>
    /// Reacts only when selection is gained, not lost.
    /// </summary>
    public void SetLabels(GameObject g, bool b)
    {
        if (!b)
        {
            return;
        }

        CharacterSelectGrid.selectedPos = transform.position;

        LabelTranslator descriptorTranslator = descriptor.GetComponent<LabelTranslator>();
        if (descriptorTranslator == null)
        {
            descriptorTranslator = descriptor.gameObject.AddComponent<LabelTranslator>();
        }
        LabelTranslator nameTranslator = aname.GetComponent<LabelTranslator>();
        if (nameTranslator == null)
        {
            nameTranslator = aname.gameObject.AddComponent<LabelTranslator>();
        }

        if (IsLocked)
        {
            holder.Unknown();
            descriptor.color = Color.white;
            descriptorTranslator.Text = character.locked_description;
            nameTranslator.Text = character.locked_name;
        }
        else
        {
            // Activate makes the character's copy on its first showing; SetCharacter puts its
            // pieces on the model.
            holder.character = character;
            holder.Activate();
            holder.SetCharacter();
            holder.Show();
            descriptor.color = c;
            descriptorTranslator.Text = character.description;
            nameTranslator.Text = character.name;
        }
    }

    /// <summary>
    /// On press, an available character becomes the one the game loads.
    /// </summary>
    public void Play(GameObject g, bool pressed)
    {
        if (!pressed || IsLocked)
        {
            return;
        }

        CharacterLoader.SelectedCharacter = character.characterPart;
        if (onSelected != null)
        {
            onSelected();
        }
    }
}
