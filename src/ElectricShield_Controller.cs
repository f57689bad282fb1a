/*
 * Turns a lid part into an electric shield whose blocker deals damage. Collecting the part arms
 * the blocker with the upgradable damage and shows its HUD icon in the slot matching its weapon
 * place. The charge attack re-arms it through ActivateBlockDamage, while a block, or any update
 * where the player is not in this part's state, disarms it and stops its particles.
 */
using UnityEngine;

public class ElectricShield_Controller : Lid_Controller
{
    public Plank_Blocker blocker;

    public UpgradeInt damage;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] { damage };
        }
    }

    public override void PartIsCollected()
    {
        base.PartIsCollected();

        blocker.doDamage = true;

        blocker.damageAmmount = damage;

        // Weapon places other than the three listed set no HUD icon.
        switch (weaponType)
        {
            case (Player_CharacterController.Weapon_Places.LEFT):
                GUI_HUD.Instance.SetLeftWeaponHUD(weaponHUDTexture);
                break;
            case (Player_CharacterController.Weapon_Places.NORMAL):
                GUI_HUD.Instance.SetCenterWeaponHUD(weaponHUDTexture);
                break;
            case Player_CharacterController.Weapon_Places.RIGHT:
                GUI_HUD.Instance.SetRightWeaponHUD(weaponHUDTexture);
                break;
        }
    }

    public override void DoBlock()
    {
        DeActivateBlockDamage();
    }

    public override void UpdatePart()
    {
        base.UpdatePart();

        // Disarm as soon as the player is in any state other than this part's own.
        if (Level_Controller.player.currentState != state)
        {
            DeActivateBlockDamage();
        }
    }

    public void ActivateBlockDamage()
    {
        // Arms only when damage is positive, so a zero upgrade leaves the blocker harmless and
        // plays no effect.
        if (damage > 0)
        {
            blocker.doDamage = true;

            blocker.damageAmmount = damage;

            blocker.GetComponent<ParticleSystem>().Simulate(0.0005f, false);
            blocker.GetComponent<ParticleSystem>().Play(false);
        }
    }

    public void DeActivateBlockDamage()
    {
        blocker.doDamage = false;

        blocker.GetComponent<ParticleSystem>().Stop();
    }
}
