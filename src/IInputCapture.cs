/*
 * Game-facing input layer over an InputHub. Queries read button states by InputButton, movement
 * and camera directions as Vector2 values, and camera and menu actions as booleans. Every button
 * query takes its buttons through a params list.
 */
using PlatformIndependent.Input;
using UnityEngine;

public interface IInputCapture
{
    // --- VIRTUAL INPUT DEVICE ---
    InputHub Hub { get; }

    void Update();

    /// <summary>
    /// Returns the InputGroup bound to one logical button.
    /// </summary>
    InputGroup GetControl(InputButton button);

    bool AnyButtonPressed { get; }

    bool AnyInputReceived { get; }

    // CONTROLS
    bool WasPressed(params InputButton[] controls);

    bool IsPressed(params InputButton[] controls);

    /// <summary>
    /// The singular and plural forms alike take params, so a call with no buttons passes an empty
    /// array.
    /// </summary>
    bool ArePressed(params InputButton[] controls);

    bool WerePressed(params InputButton[] controls);

    bool WasReleased(params InputButton[] controls);

    bool IsReleased(params InputButton[] controls);

    bool AreReleased(params InputButton[] controls);

    bool WereReleased(params InputButton[] controls);

    // DIRECTION
    bool WasDirectionPressed { get; }

    bool IsDirectionPressed { get; }

    bool WasDirectionReleased { get; }

    bool IsDirectionReleased { get; }

    /// <summary>
    /// Movement direction, kept separate from CameraDirection.
    /// </summary>
    Vector2 Direction { get; }

    // CAMERA DIRECTION
    bool WasCameraDirectionPressed { get; }

    Vector2 CameraDirection { get; }

    // CAMERA CONTROL
    bool CameraRight { get; }

    bool CameraLeft { get; }

    bool CameraUp { get; }

    bool CameraDown { get; }

    // MENU CONTROLS
    bool MenuUp { get; }

    bool MenuDown { get; }

    bool MenuRight { get; }

    bool MenuLeft { get; }

    bool MenuAccept { get; }

    bool MenuAcceptReleased { get; }

    bool MenuCancel { get; }

    bool MenuCancelReleased { get; }
}
