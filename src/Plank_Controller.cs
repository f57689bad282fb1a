/*
 * Extends the lid weapon with a nails upgrade. When the upgrade is on, collecting the weapon shows
 * the nail object and makes the attached blocker deal damage. It also registers the weapon's HUD
 * icon in the slot that matches its weapon place. Enabling the weapon runs the same setup as
 * collecting it, while disabling only hides the nails.
 */
using UnityEngine;

public class Plank_Controller : Lid_Controller
{
    public GameObject nails;

    public Plank_Blocker blocker;
    /// <summary>
    /// Starts false, and only the last entry of the three-entry array is true.
    /// </summary>
    public UpgradeBool hasNails = new UpgradeBool(false, new bool[]{false,false,true});
    /// <summary>
    /// Keeps the base values in their order and appends hasNails last, so its index equals the base
    /// array's length.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues
    {
        get 
        {
            var upgBoolVals = base.UpgradeValues;
            var upgrVals = new IUpgradableValue[upgBoolVals.Length + 1];
            upgBoolVals.CopyTo(upgrVals,0);
            upgrVals[upgrVals.Length-1] = hasNails;
            return upgrVals;
        }
    }
    public override void DisableWeapon()
    {
        if(!isCollectible)
        {
            nails.SetActive(false);
        }
    }

    public override void EnableWeapon()
    {
        PartIsCollected();
    }

    public override void PartIsCollected()
    {
        // The cast reads the current upgrade value. With nails off the blocker stops dealing
        // damage, but the nail object's visibility is not changed here.
        if(!(bool)hasNails) 
        {
            DeActivateBlockDamage();
        }
        else
        {
            ActivateBlockDamage();
            nails.SetActive(true);
        }
        // A weapon place other than these three leaves the HUD as it was.
        switch(weaponType)
        {
            case Player_CharacterController.Weapon_Places.LEFT:
                GUI_HUD.Instance.SetLeftWeaponHUD( weaponHUDTexture );
            break;
            case Player_CharacterController.Weapon_Places.NORMAL:
                GUI_HUD.Instance.SetCenterWeaponHUD( weaponHUDTexture );
            break;
            case Player_CharacterController.Weapon_Places.RIGHT:
                GUI_HUD.Instance.SetRightWeaponHUD( weaponHUDTexture );
            break;
        }
    }
    private void ActivateBlockDamage()
    {
        blocker.doDamage = true;
    }
    private void DeActivateBlockDamage()
    {
        blocker.doDamage = false;
    }
}
