/*
 * While collected and the player walks or runs, multiplies the player's `speedFactor` by 1 plus
 * `speedBoost` × `playerXP.Ratio`. Any other state, or the part becoming collectible, divides that
 * factor back out. `speedBoostGiven` holds the factor currently applied, with 1 meaning none. The
 * boost is reapplied only when it is not yet applied or `TotalParts` has changed.
 */
using UnityEngine;

public class OnePerCentPants_Controller : CollectiblePart
{
    public bool hasGivenSpeedBoost;
    public UpgradeFloat speedBoost;
    private int lastKnownXP = -1;
    private float speedBoostGiven = 1f;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[1]
            {
        (IUpgradableValue) this.speedBoost
            };
        }
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (this.isCollectible)
            return;
        if (Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK || Level_Controller.player.currentState.stateType == CharacterState.StateType.RUN)
        {
            // Already applied and no part count change means nothing to recompute.
            if (this.hasGivenSpeedBoost && this.lastKnownXP == Level_Controller.player.playerXP.TotalParts)
                return;
            this.ApplySpeedBoost();
        }
        else
        {
            if (!this.hasGivenSpeedBoost)
                return;
            this.RemoveSpeedBoost();
        }
    }

    public override void PartIsCollectible()
    {
        base.PartIsCollectible();
        if (!this.hasGivenSpeedBoost)
            return;
        this.RemoveSpeedBoost();
    }

    private void ApplySpeedBoost()
    {
        this.hasGivenSpeedBoost = true;
        this.lastKnownXP = Level_Controller.player.playerXP.TotalParts;
        Level_Controller.player.speedFactor /= this.speedBoostGiven;
        this.speedBoostGiven = this.CalculateSpeedBoost();
        // Divide-then-multiply swaps the old factor for the new one. With `speedBoost` 0.5, ratio
        // 0.4 gives 1.2, taking `speedFactor` from 1 to 1.2. Ratio 0.8 later gives 1.2 / 1.2 × 1.4
        // = 1.4.
        Level_Controller.player.speedFactor *= this.speedBoostGiven;
    }

    private void RemoveSpeedBoost()
    {
        this.hasGivenSpeedBoost = false;
        this.lastKnownXP = -1;
        // Dividing by the recorded factor undoes only this part's share, then resets it to the
        // neutral 1.
        Level_Controller.player.speedFactor /= this.speedBoostGiven;
        this.speedBoostGiven = 1f;
    }

    private float CalculateSpeedBoost()
    {
        float xpRatio = Level_Controller.player.playerXP.Ratio;
        return 1f + (float) (UpgradeValue<float>) this.speedBoost * xpRatio;
    }
}
