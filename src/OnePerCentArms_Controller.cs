/*
 * While collected, adds to the player's `damageBoost` an integer share of `maxDamageBoost`
 * proportional to `playerXP.Ratio`, and takes it back when the part becomes collectible again.
 * `damageBoostGiven` records exactly what this part added, so a reapply subtracts the old amount
 * before adding the new and leaves other sources' contributions intact. `lastKnownXP` limits
 * recalculation to frames where `TotalParts` has changed; the value -1 forces one.
 */
using UnityEngine;

public class OnePerCentArms_Controller : CollectiblePart
{
    [EnumFlags]
    [SerializeField]
    public CharacterState.StateType attackStates;

    public UpgradeInt maxDamageBoost;

    private int lastKnownXP = -1;

    private int damageBoostGiven;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[1]
            {
        (IUpgradableValue) this.maxDamageBoost
            };
        }
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (this.isCollectible || this.lastKnownXP == Level_Controller.player.playerXP.TotalParts)
            return;
        this.ApplyDamageBoost();
    }

    public override void PartIsCollected()
    {
        base.PartIsCollected();
        this.ApplyDamageBoost();
    }

    public override void PartIsCollectible()
    {
        base.PartIsCollectible();
        this.RemoveDamageBoost();
    }

    private void ApplyDamageBoost()
    {
        this.lastKnownXP = Level_Controller.player.playerXP.TotalParts;
        Level_Controller.player.damageBoost -= this.damageBoostGiven;
        this.damageBoostGiven = this.CalculateDamageBoost();
        Level_Controller.player.damageBoost += this.damageBoostGiven;
    }

    private void RemoveDamageBoost()
    {
        this.lastKnownXP = -1;
        Level_Controller.player.damageBoost -= this.damageBoostGiven;
        this.damageBoostGiven = 0;
    }

    private int CalculateDamageBoost()
    {
        float xpRatio = Level_Controller.player.playerXP.Ratio;
        // Truncates toward zero: `maxDamageBoost` 5 at ratio 0.5 gives 2.5, which becomes 2.
        float boost = (int)(UpgradeValue<int>) this.maxDamageBoost * xpRatio;
        return (int) boost;
    }
}
