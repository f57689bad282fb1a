/*
 * Adds the strength bonus that the cleaver attack states read to the katana's upgradable values,
 * listed after damage, speed and special attack.
 */
using UnityEngine;

public class Cleaver_Controller : Katana_Controller
{
    public UpgradeStrength attackStrengthToAdd;
    
    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[]
            {
                damageBoost,
                speedFactor,
                canDoSpecialAttack,
                attackStrengthToAdd
            };
        }
    }
}
