/*
 * Exposes the evade state's duration, speed, time stop length and stopped damage boost as this
 * part's upgradable values.
 */
using UnityEngine;

public class Spectralizer_Controller : CollectiblePart {
    public Spectralizer_Evade evadeState;

    protected override IUpgradableValue[] UpgradeValues {
        get {
            return new IUpgradableValue[] { evadeState.duration, evadeState.evade_Speed, evadeState.timeStopLength, evadeState.damageBoostWhenStopped };
        }
    }
}
