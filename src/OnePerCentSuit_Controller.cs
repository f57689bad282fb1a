/*
 * On collection, adds this part's upgraded `xpMod` to the player's `xpMod` once, with `xpSet`
 * guarding against double adds. When the part becomes collectible, it removes exactly the recorded
 * `xpGiven`. While worn, it plays a particle effect only when the player's arm and leg parts are
 * the OnePerCent arms and pants, and stops it otherwise.
 */
using UnityEngine;

public class OnePerCentSuit_Controller : CollectiblePart
{
    public bool xpSet;

    public UpgradeFloat xpMod;

    public ParticleSystem particlesOnePerCent;

    private float xpGiven;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[1]
            {
        (IUpgradableValue) this.xpMod
            };
        }
    }

    public override void PartIsCollected()
    {
        Player_CharacterController instance = Level_Controller.player;
        // Releasing first clears any earlier addition, so `SetXP` then adds the current upgraded
        // value afresh.
        this.ReleaseXP(instance);
        this.SetXP(instance);
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (!this.isCollectible)
        {
            // The player is taken from this part's parent transform, so the part must sit under
            // the player object.
            Player_CharacterController player = transform.parent.GetComponent<Player_CharacterController>();
            // Starts the effect only when the full set is worn and it is not already playing, so
            // it is not restarted every frame.
            if (player.part_arm && player.part_leg && player.part_arm.GetComponent<OnePerCentArms_Controller>() && player.part_leg.GetComponent<OnePerCentPants_Controller>() && !this.particlesOnePerCent.isPlaying)
            {
                this.particlesOnePerCent.Simulate(0.0005f, true);
                this.particlesOnePerCent.Play();
            }
            else {
                // Full set with the effect already running: leave it playing; any other case stops
                // it.
                if (player.part_arm && player.part_leg && player.part_arm.GetComponent<OnePerCentArms_Controller>() && player.part_leg.GetComponent<OnePerCentPants_Controller>())
                    return;
                this.particlesOnePerCent.Stop();
            }
        }
        else
            this.particlesOnePerCent.Stop();
    }

    public override void PartIsCollectible()
    {
        Player_CharacterController instance = Level_Controller.player;
        this.ReleaseXP(instance);
    }

    private void ReleaseXP(Player_CharacterController player)
    {
        if (!this.xpSet)
            return;
        this.xpSet = false;
        player.xpMod -= this.xpGiven;
        this.xpGiven = 0.0f;
    }

    private void SetXP(Player_CharacterController player)
    {
        if (this.xpSet)
            return;
        this.xpSet = true;
        this.xpGiven = (float)(UpgradeValue<float>) this.xpMod;
        player.xpMod += (float)(UpgradeValue<float>) this.xpMod;
    }
}
