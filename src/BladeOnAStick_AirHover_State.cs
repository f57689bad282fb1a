/*
 * Extends the air attack into a hover that is held with the soft attack button. While input is
 * checked, holding the button in the air before 67% of the duration keeps the state, and releasing
 * it after 25%, landing, or passing 67% switches to endState. Horizontal velocity follows the
 * stick input, scaled by its magnitude, and the last direction is kept while the input is inside
 * the combo dead zone.
 */
using UnityEngine;

public class BladeOnAStick_AirHover_State : BladeOnAStick_AirAttack_State {
    public CharacterState endState;

    public override void UpdateMovement() {
        if (checksInput) {
            if (GameInput.IsPressed(InputButton.AttackSoft) && currentTimeInOperation / duration < 0.67f && !CheckGround()) {
            } else if (!GameInput.IsPressed(InputButton.AttackSoft) && currentTimeInOperation / duration > 0.25f || CheckGround() || currentTimeInOperation / duration > 0.67f) {
                CharacterState.player.SetState(endState);
            }
        }

        Vector3 moveDir = GameInput.GetAxisInput(CharacterState.player.currentNormal);
        if (moveDir.magnitude > GameInput.comboDeadZone) {
            this.moveDir = moveDir;
            this.moveDir.Normalize();
        }
        CharacterState.player.RigidBody.velocity = Vector3.zero;
        // The local input magnitude scales horizontal speed, so with no input there is no
        // horizontal motion, even though this.moveDir keeps its last direction.
        CharacterState.player.RigidBody.velocity = this.moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / duration) * movementSpeedHorizontal * CharacterState.player.speedFactor * moveDir.magnitude
            + CharacterState.player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / duration) * movementSpeedVertical * CharacterState.player.speedFactor;
    }
}
