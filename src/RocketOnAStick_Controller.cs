/*
 * Reuses the stick controller but exposes two extra upgrade values from the
 * RocketHammer_ChargeAttack_State on the same object, after the five inherited ones.
 */
using UnityEngine;

public class RocketOnAStick_Controller : BladeOnAStick_Controller {
    protected override IUpgradableValue[] UpgradeValues {
        get {
            // Rebuilt on each access. Needs a RocketHammer_ChargeAttack_State on this GameObject.
            return new IUpgradableValue[] {
                damageBoost,
                speedFactor,
                stickLength,
                hitSoftStrength,
                hitHardStrength,
                GetComponent<RocketHammer_ChargeAttack_State>().maxTimeToCharge,
                GetComponent<RocketHammer_ChargeAttack_State>().chargeFactor
            };
        }
    }
}
