/*
 * Head part whose bonuses, physical resistance, extra maximum health and a speed multiplier, are
 * applied to the player together by UpdatePart while the part isn't collectible. They are
 * withdrawn together when it becomes collectible and on the collected and collectible events. The
 * applied amounts are stored so release undoes exactly what was given.
 */
using System;

using UnityEngine;

public class Heart_EliteHead : HeadPart
{
    public UpgradeInt physicalResistance;
    public UpgradeInt extraLife;
    public UpgradeFloat extraSpeed;

    int physicalGiven;
    int lifeGiven;
    float speedGiven;

    bool resistanceSet;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            IUpgradableValue[] baseValues = base.UpgradeValues;
            // Own three values take indices 0 to 2; base values follow from index 3.
            IUpgradableValue[] values = new IUpgradableValue[baseValues.Length + 3];
            values[0] = physicalResistance;
            values[1] = extraLife;
            values[2] = extraSpeed;
            baseValues.CopyTo(values, 3);
            return values;
        }
    }

    public override void PartIsCollectible()
    {
        ReleaseResistance();

        base.PartIsCollectible();
    }

    public override void PartIsCollected()
    {
        ReleaseResistance();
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

    void ReleaseResistance()
    {
        if (resistanceSet)
        {
            Level_Controller.player.physicalHitResistance -= physicalGiven;
            // The negated amount removes the same maximum-health bonus that was added.
            Level_Controller.player.ModifyMaxHealth(-lifeGiven);
            // Divides by the recorded multiplier; 1.5 applied to a speed factor of 2 gives 3, and
            // dividing returns 2.
            Level_Controller.player.speedFactor /= speedGiven;
            resistanceSet = false;

        }
    }

    void SetResistance()
    {
        if (!resistanceSet)
        {
            // Record the values first so a later upgrade change can't unbalance the release.
            physicalGiven = physicalResistance;
            lifeGiven = extraLife;
            speedGiven = extraSpeed;
            Level_Controller.player.physicalHitResistance += physicalGiven;
            Level_Controller.player.ModifyMaxHealth(lifeGiven);
            Level_Controller.player.speedFactor *= speedGiven;
            resistanceSet = true;
        }
    }
}
