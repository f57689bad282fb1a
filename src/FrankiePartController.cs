/*
 * Collectible body part with the same resistance and speed bookkeeping as the Frankie head, on a
 * plain collectible base. While not collectible, UpdatePart adds its resistances to the player
 * once; when collectible, and on the collected and collectible events, it withdraws what it added.
 * hasCompleteSet reads a static counter shared by every instance of this class.
 */
using UnityEngine;

public class FrankiePartController : CollectiblePart
{
     public UpgradeInt physicalResistance;
     public UpgradeInt electricalResistance;
     public UpgradeInt plasmaResistance;

     public UpgradeFloat speedBoost;

     [EnumFlags] [UnityEngine.SerializeField]
     public  CharacterState.StateType statesToSlow;

    bool hasSetSet;

    bool resistanceSet;

    bool hasGivenSpeedBoost;

    float speedfactorgiven;

    /// <summary>
    /// Amounts actually added, kept so release subtracts what was given rather than the current
    /// upgrade values.
    /// </summary>
    int electricalGiven;
    int physicalGiven;
    int plasmaGiven;

    /// <summary>
    /// Shared by all instances; the complete-set check needs exactly 4.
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
            // Order is physical, plasma, electrical, speed.
            return new IUpgradableValue[] { physicalResistance, plasmaResistance, electricalResistance ,speedBoost };
        }
    }

    public override void PartIsCollectible()
    {
        ReleaseResistance();
        ReleaseSpeed();
    }

    public override void PartIsCollected()
    {
        ReleaseResistance();
        ReleaseSpeed();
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

            // Undoes the multiplication using the recorded factor, not the current upgrade value.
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
            // Snapshot taken once per apply; the resistanceSet flag prevents adding twice.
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
