/*
 * Head part that adds its three upgradable hit resistances to the player while collected.
 * UpdatePart applies them once whenever the part isn't collectible and withdraws them when it is.
 * The collected and collectible events first withdraw any resistance and speed the part gave, then
 * defer to the base. Amounts are recorded when applied, so an upgrade reaches the player only
 * after a release and re-apply.
 */
using System;
using UnityEngine;

public class FrankieHeadController : HeadPart
{
    public UpgradeInt physicalResistance;
    public UpgradeInt electricalResistance;
    public UpgradeInt plasmaResistance;

    public UpgradeFloat speedBoost;

    [UnityEngine.SerializeField]
    [EnumFlags]
    public CharacterState.StateType statesToSlow;

    bool hasSetSet;

    bool resistanceSet;

    bool hasGivenSpeedBoost;

    float speedfactorgiven;

    /// <summary>
    /// Copies of the amounts actually added, so release subtracts exactly what was given even if
    /// the upgrades changed in between.
    /// </summary>
    int electricalGiven;
    int physicalGiven;
    int plasmaGiven;

    /// <summary>
    /// Static, so it is shared by every instance; hasCompleteSet is true only when it equals 4.
    /// </summary>
    static int partsSet;

    public bool hasCompleteSet
    {
        get
        {
            if (partsSet == 4)
            {
                return true;
            }
            return false;
        }
    }

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            IUpgradableValue[] baseValues = base.UpgradeValues;
            // Own values come first at 0 to 3 in the order physical, plasma, electrical, speed,
            // followed by the base values.
            IUpgradableValue[] values = new IUpgradableValue[baseValues.Length + 4];
            values[0] = physicalResistance;
            values[1] = plasmaResistance;
            values[2] = electricalResistance;
            values[3] = speedBoost;
            baseValues.CopyTo(values, 4);
            return values;
        }
    }

    public override void PartIsCollectible()
    {
        ReleaseResistance();
        ReleaseSpeed();
        base.PartIsCollectible();
    }

    public override void PartIsCollected()
    {
        ReleaseResistance();
        ReleaseSpeed();

        base.PartIsCollected();
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (!isCollectible)
        {           
            SetResistance();
        }
        else
        {
            ReleaseResistance();
        }
    }


    void ReleaseSpeed()
    {
        if (hasGivenSpeedBoost)
        {
            hasGivenSpeedBoost = false;

            // Divides out the factor recorded when the boost was given; 1.2 applied to a speed
            // factor of 1 gives 1.2, and dividing by 1.2 returns it to 1.
            Level_Controller.player.GetComponent<Player_CharacterController>().speedFactor /= speedfactorgiven;
        }
    }

    void SetSpeed()
    {
        if (!hasGivenSpeedBoost)
        {
            hasGivenSpeedBoost = true;

            speedfactorgiven = speedBoost;

            Level_Controller.player.GetComponent<Player_CharacterController>().speedFactor *= speedBoost;
        }
    }

    void ReleaseResistance()
    {
        if (resistanceSet)
        {
            Level_Controller.player.physicalHitResistance -= physicalGiven;
            Level_Controller.player.plasmaHitResistance -= plasmaGiven;
            Level_Controller.player.electricalHitResistance -= electricalGiven;
            resistanceSet = false;

        }
    }

    void SetResistance()
    {
        if (!resistanceSet)
        {
            // Snapshot the upgrade values before adding them so ReleaseResistance can subtract the
            // same numbers.
            electricalGiven = electricalResistance;
            physicalGiven = physicalResistance;
            plasmaGiven = plasmaResistance;
            Level_Controller.player.physicalHitResistance += physicalGiven;
            Level_Controller.player.plasmaHitResistance += plasmaGiven;
            Level_Controller.player.electricalHitResistance += electricalGiven;
            resistanceSet = true;
        }
    }
}
