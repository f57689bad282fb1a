/*
 * Collectible part granting physical resistance, extra maximum health and a speed multiplier to
 * the player while it isn't collectible, applied once through UpdatePart. When the part is
 * collectible, and on the collected and collectible events, the recorded amounts are taken back.
 */
using UnityEngine;

public class Heart_ElitePart : CollectiblePart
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
            // Order is resistance, life, speed.
            return new IUpgradableValue[] { physicalResistance, extraLife, extraSpeed };
        }
    }

    public override void PartIsCollectible()
    {
        ReleaseResistance();
    }

    public override void PartIsCollected()
    {
        ReleaseResistance();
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
            Level_Controller.player.ModifyMaxHealth(-lifeGiven);
            // Health is lowered by the negated recorded amount and speed is divided by the
            // recorded multiplier, reversing SetResistance step for step.
            Level_Controller.player.speedFactor /= speedGiven;
            resistanceSet = false;

        }
    }

    void SetResistance()
    {
        if (!resistanceSet)
        {
            // Recorded once per apply; resistanceSet keeps each bonus from stacking.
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
