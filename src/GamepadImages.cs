/*
 * Holds a fixed set of gamepad textures filled in through Unity serialization and hands each one
 * out through a read-only getter, so other code can read the images but never replace them.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity store an instance of this plain class as a field of a component or
/// asset, so the textures below are assigned in the inspector rather than in code.
/// </summary>
[System.Serializable]
public class GamepadImages
{
    //--- Variables ---
    [SerializeField]
    Texture2D gamepad = null;
    /// <summary>
    /// Every field is private with SerializeField, so Unity fills it from serialized data while
    /// code outside this class can only read it; a texture nobody assigns stays null.
    /// </summary>
    [SerializeField]
    Texture2D lines = null;
    /// <summary>
    /// Unity lists serialized fields in the inspector in declaration order, so reordering these
    /// fields changes how they appear there.
    /// </summary>
    [SerializeField]
    Texture2D faceDown = null;
    [SerializeField]
    Texture2D faceRight = null;
    [SerializeField]
    Texture2D faceLeft = null;
    [SerializeField]
    Texture2D faceUp = null;
    [SerializeField]
    Texture2D leftTrigger = null;
    [SerializeField]
    Texture2D rightTrigger = null;
    [SerializeField]
    Texture2D leftShoulder = null;
    [SerializeField]
    Texture2D rightShoulder = null;
    [SerializeField]
    Texture2D dPadDown = null;
    [SerializeField]
    Texture2D dPadUp = null;
    [SerializeField]
    Texture2D dPadLeft = null;
    [SerializeField]
    Texture2D dPadRight = null;
    [SerializeField]
    Texture2D leftStick = null;
    [SerializeField]
    Texture2D rightStick = null;
    [SerializeField]
    Texture2D leftStickButton = null;
    [SerializeField]
    Texture2D rightStickButton = null;
    [SerializeField]
    Texture2D select = null;
    [SerializeField]
    Texture2D start = null;

    //--- Getters ---
    public Texture2D Gamepad
    {
        // Each getter returns the stored reference as is, with no fallback texture, so an
        // unassigned slot comes back as null and anything drawing it has to handle that.
        get
        {
            return gamepad;
        }
    }

    public Texture2D Lines
    {
        get
        {
            return lines;
        }
    }

    public Texture2D FaceDown
    {
        get
        {
            return faceDown;
        }
    }

    public Texture2D FaceRight
    {
        get
        {
            return faceRight;
        }
    }

    public Texture2D FaceLeft
    {
        get
        {
            return faceLeft;
        }
    }

    public Texture2D FaceUp
    {
        get
        {
            return faceUp;
        }
    }

    public Texture2D LeftTrigger
    {
        get
        {
            return leftTrigger;
        }
    }

    public Texture2D RightTrigger
    {
        get
        {
            return rightTrigger;
        }
    }

    public Texture2D LeftShoulder
    {
        get
        {
            return leftShoulder;
        }
    }

    public Texture2D RightShoulder
    {
        get
        {
            return rightShoulder;
        }
    }

    public Texture2D DPadDown
    {
        get
        {
            return dPadDown;
        }
    }

    public Texture2D DPadUp
    {
        get
        {
            return dPadUp;
        }
    }

    public Texture2D DPadLeft
    {
        get
        {
            return dPadLeft;
        }
    }

    public Texture2D DPadRight
    {
        get
        {
            return dPadRight;
        }
    }

    public Texture2D LeftStick
    {
        get
        {
            return leftStick;
        }
    }

    public Texture2D RightStick
    {
        get
        {
            return rightStick;
        }
    }

    public Texture2D LeftStickButton
    {
        get
        {
            return leftStickButton;
        }
    }

    public Texture2D RightStickButton
    {
        get
        {
            return rightStickButton;
        }
    }

    public Texture2D Select
    {
        get
        {
            return select;
        }
    }

    /// <summary>
    /// Start here is only a property; GamepadImages is not a MonoBehaviour, so Unity never calls it
    /// as a lifecycle message.
    /// </summary>
    public Texture2D Start
    {
        get
        {
            return start;
        }
    }
}
