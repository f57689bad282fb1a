/*
 * While held, this head part adds resistanceBonuses to the player's physical, plasma and
 * electrical hit resistance and damageBonuses to the player's damage boost. It takes both away
 * again when the part becomes collectible or is collected. It uses the same flag-guarded add and
 * release pairing as the body parts, and also passes the collect events on to the head base class.
 */
using UnityEngine;

public class PrototypeHead : HeadPart 
{
    public UpgradeInt resistanceBonuses;
    public UpgradeInt damageBonuses;

    /// <summary>
    /// The exact amounts added, kept so the release subtracts the same numbers even after an
    /// upgrade change.
    /// </summary>
    private int resistancesGiven;
    private int damageGiven;
    private bool resistanceSet;
    protected override IUpgradableValue[] UpgradeValues 
    { 
        get 
        { 
            var baseValues = base.UpgradeValues; 
            // This part's own two values come first, and the base values follow from index 2.
            var values = new IUpgradableValue[baseValues.Length+2];
            values[0] = resistanceBonuses;
            values[1] = damageBonuses;
            baseValues.CopyTo(values, 2);
            return values;
        } 
    }


    public override void PartIsCollectible()
    {
        // The bonus is removed before the base class handles the event.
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
        // Called on every update; the resistanceSet flag stops repeated calls from stacking the
        // bonus.
        if(!isCollectible)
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
