/*
 * When collected, sets the fall state's fall speed magnitude to the upgraded slowFallSpeed, which
 * is the part's only upgradable value.
 */
using UnityEngine;

public class GravityDamper : CollectiblePart {
	public UpgradeFloat slowFallSpeed;

	public Telly_Fall_State fallState;

    protected override IUpgradableValue[] UpgradeValues {
        get {
            return new IUpgradableValue[] { slowFallSpeed };
        }
    }

    public override void PartIsCollected() {
		fallState.fallSpeedMagnitude = (float)slowFallSpeed;
	}
}
