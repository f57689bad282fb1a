/*
 * While the part is held, it adds the resistances upgrade value to the player's physical, plasma
 * and electrical hit resistance. It takes that amount back when the part becomes collectible again
 * or is collected. The resistanceSet flag keeps each addition paired with exactly one subtraction.
 */
using UnityEngine;

public class PoliceBody : CollectiblePart {
    public UpgradeInt resistances;
    private bool resistanceSet;
    /// <summary>
    /// Stores the amount actually added, so the release subtracts that same amount even if the
    /// upgrade level has changed since.
    /// </summary>
    private int resistanceGiven;
    protected override IUpgradableValue[] UpgradeValues 
    { get { return new IUpgradableValue[] { resistances }; } }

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
        // Runs on every update; the flag makes repeated calls add the bonus only once.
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
            Level_Controller.player.physicalHitResistance    -= resistanceGiven;
            Level_Controller.player.plasmaHitResistance      -= resistanceGiven;
            Level_Controller.player.electricalHitResistance  -= resistanceGiven;
            resistanceSet = false;
        }
    }
    void SetResistance()
    {
        if(!resistanceSet)
        {
            resistanceGiven = (int)resistances;
            Level_Controller.player.physicalHitResistance    += resistanceGiven;
            Level_Controller.player.plasmaHitResistance      += resistanceGiven;
            Level_Controller.player.electricalHitResistance  += resistanceGiven;
            resistanceSet = true;
        }
    }
}
