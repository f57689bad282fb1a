/*
 * Holds the carronade's upgradable tuning values: wind-up time, aim distance, the three-shot
 * switch, shell speeds and damage, and recoil timing and speeds. The shoot and recoil states read
 * these from this component. Each value is built from a base value and an array of per-level
 * values.
 */
using UnityEngine;

public class Carronade_Controller : CollectiblePart {
    public UpgradeFloat preShotDuration = new UpgradeFloat(0.500f, new float[] { -0.2f, -0.2f, -0.2f });
    public UpgradeFloat preShotTargetDistance = new UpgradeFloat(8f, new float[] { 0.5f, 0.375f, 0.625f });
    public UpgradeBool doThreeShots = new UpgradeBool(false, UpgradeBool.Operation.Or, new bool[] { false, false, true });
    public UpgradeFloat shotSpeed = new UpgradeFloat(10, new float[] { 0.2f, 0.3f });
    public UpgradeFloat shotVerticalSpeed = new UpgradeFloat(15, new float[] { -0.5f, -0.5f });
    public UpgradeInt shotDamage = new UpgradeInt(1, new int[] {0, 1 });

    public UpgradeFloat recoilDuration = new UpgradeFloat(0.450f, new float[] { -0.222f, -0.222f});
    public UpgradeFloat recoilBackSpeed = new UpgradeFloat(12, new float[] { -0.1666f });
    public UpgradeFloat recoilUpSpeed = new UpgradeFloat(10, new float[] { -0.2f });

    /// <summary>
    /// Returns all nine tuning values as the part's upgradable set.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] {
                preShotDuration,
                preShotTargetDistance,
                doThreeShots,
                shotSpeed,
                shotVerticalSpeed,
                shotDamage,
                recoilDuration,
                recoilBackSpeed,
                recoilUpSpeed
            };
        }
    }
}
