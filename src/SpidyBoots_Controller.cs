/*
 * Equippable part that exposes three upgradable jump values and sets a static canHang flag back to
 * true whenever the equipped player is jumping or double jumping.
 */
using UnityEngine;

public class SpidyBoots_Controller : CollectiblePart {
    public UpgradeFloat 
        stickLength,
        horizontalJumpSpeed,
        verticalJumpSpeed;

    /// <summary>
    /// Static, so it is shared by every instance and readable from other code; nothing in this
    /// class sets it to false.
    /// </summary>
    public static bool canHang = true;

    protected override IUpgradableValue[] UpgradeValues {
        get { return new IUpgradableValue[] { stickLength, horizontalJumpSpeed, verticalJumpSpeed }; }
    }

    /// <summary>
    /// This override has an empty body, so the base PartIsCollected does not run for this part.
    /// </summary>
    public override void PartIsCollected() {
    }

    public override void UpdatePart() {
        if (!isCollectible) {
            if (Level_Controller.player.currentState.stateType == CharacterState.StateType.JUMP
                || Level_Controller.player.currentState.stateType == CharacterState.StateType.DOUBLE_JUMP) {
                canHang = true;
            }
        }
    }
}
