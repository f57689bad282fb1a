/*
 * Weapon controller whose launchable recharges over an upgradable delay while equipped, and which
 * carries an upgradable music length for the launched ball. Each update also shows the ready or
 * unready HUD texture in the weapon's slot.
 */
using UnityEngine;

public class DiscoBallController : LaunchableWeaponController
{
    public Texture2D unreadyTexture;
    public UpgradeFloat delay = new UpgradeFloat(1f);
    public UpgradeFloat musicLength = new UpgradeFloat(1f);
    /// <summary>
    /// Adds delay and musicLength to the base list so that upgrades apply to them.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues
    {
        get{
            return new IUpgradableValue[]{
                damageBoost, speedFactor, damageType, specialActivated1, specialActivated2, specialActivated3,
                maxNumberLaunched, delay, musicLength
            };
        }
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if(!isCollectible){
            if(Level_Controller.player.current_Weapon == this)
            {
                // The charge timer follows the player's speed factor. A new launchable is readied
                // once delay has passed and fewer than maxNumberLaunched are out.
                launchtimer += Time.deltaTime * Level_Controller.player.speedFactor;
                if(!canLaunch && numberLaunched < (int)maxNumberLaunched && launchtimer >= delay){
                    SetLaunchable();
                }
            }else if(launchable){
                launchtimer += Time.deltaTime * Level_Controller.player.speedFactor;
                foreach(Renderer rend in launchable.GetComponentsInChildren<Renderer>()){
                    rend.enabled = true;
                }
            }
            Texture2D thisHud;
            if(launchtimer >= delay)
                thisHud = weaponHUDTexture;
            else
                thisHud = unreadyTexture;
            switch(weaponType)
            {
                case Player_CharacterController.Weapon_Places.LEFT:
                    GUI_HUD.Instance.SetLeftWeaponHUD(thisHud);
                    break;
                case Player_CharacterController.Weapon_Places.NORMAL:
                    GUI_HUD.Instance.SetCenterWeaponHUD(thisHud);
                    break;
                case Player_CharacterController.Weapon_Places.RIGHT:
                    GUI_HUD.Instance.SetRightWeaponHUD(thisHud);
                    break;
            }
        }
    }
}
