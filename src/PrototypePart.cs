/*
 * While held, this collectible part adds resistanceBonuses to all three hit resistances and
 * damageBonuses to the player's damage boost. UpdatePart applies the bonuses while the part is not
 * collectible and removes them otherwise. The collectible and collected events also remove them.
 * The resistanceSet flag pairs each addition with one subtraction of the stored amounts.
 */
using UnityEngine;

public class PrototypePart : CollectiblePart {

    public UpgradeInt resistanceBonuses;
    public UpgradeInt damageBonuses;

    /// <summary>
    /// Hold what was actually added, so the release matches it even if the upgrade values change in
    /// between.
    /// </summary>
    private int resistancesGiven;
    private int damageGiven;
    private bool resistanceSet;

    protected override IUpgradableValue[] UpgradeValues 
    { get { return new IUpgradableValue[] { resistanceBonuses, damageBonuses }; } }

    public override void PartIsCollectible()
    {
        ReleaseResistance();
    }

    public override void PartIsCollected()
    {
        // After collection the bonus is removed here. It is added again on a later UpdatePart
        // while the part is not collectible, picking up the current upgrade values.
        ReleaseResistance();
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if(!isCollectible)
        {
            SetResistance();
        }
        else{
            ReleaseResistance();
        }
    }

    void ReleaseResistance()
    {
        if(resistanceSet)
        {
            Level_Controller.player.physicalHitResistance    -= resistancesGiven;
            Level_Controller.player.plasmaHitResistance      -= resistancesGiven;
            Level_Controller.player.electricalHitResistance  -= resistancesGiven;
            Level_Controller.player.damageBoost              -= damageGiven;
            resistanceSet = false;
        }
    }
    void SetResistance()
    {
        if(!resistanceSet)
        {
            resistancesGiven = (int)resistanceBonuses;
            damageGiven = (int)damageBonuses;
            Level_Controller.player.physicalHitResistance    += resistancesGiven;
            Level_Controller.player.plasmaHitResistance      += resistancesGiven;
            Level_Controller.player.electricalHitResistance  += resistancesGiven;
            Level_Controller.player.damageBoost              += damageGiven;
            resistanceSet = true;
        }
    }
}
