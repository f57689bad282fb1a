/*
 * Collectible shield weapon that exposes three upgradable values and shows or hides its lid model.
 * Collecting or re-enabling it copies the lock-on upgrade into the camera state and shows its HUD
 * texture in the slot for its weapon place. Lid_Blocker reads isParrying and strengthToBlock and
 * calls DoBlock on each enemy block.
 */
using UnityEngine;

public class Lid_Controller : CollectibleWeapon
{
    public bool isParrying;
    public UpgradeFloat moveSpeed;
    public UpgradeStrength strengthToBlock;
    /// <summary>
    /// Defaults to false, with level values false and true.
    /// </summary>
    public UpgradeBool inlock = new UpgradeBool(false, new bool[] { false, true });
    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] { strengthToBlock, moveSpeed, inlock };
        }
    }

    public GameObject lidToHide;
    public bool wasShieldUp;

    public ShieldBlock_State state;
    public LockingCamera_CameraState cameraState;

    public override void PartIsCollected()
    {
        cameraState.doLock = (bool)(UpgradeValue<bool>) inlock;
        switch (weaponType)
        {
            case Player_CharacterController.Weapon_Places.LEFT:
                GUI_HUD.Instance.SetLeftWeaponHUD(weaponHUDTexture);
                break;
            case Player_CharacterController.Weapon_Places.NORMAL:
                GUI_HUD.Instance.SetCenterWeaponHUD(weaponHUDTexture);
                break;
            case Player_CharacterController.Weapon_Places.RIGHT:
                GUI_HUD.Instance.SetRightWeaponHUD(weaponHUDTexture);
                break;
        }
    }

    public override void DisableWeapon()
    {
        // A collectible lid stays visible when it is disabled.
        if (!isCollectible && lidToHide)
        {
            lidToHide.gameObject.SetActive(false);
        }
    }

    public override void EnableWeapon()
    {
        if (lidToHide)
        {
            lidToHide.gameObject.SetActive(true);
        }
        PartIsCollected();
    }

    public float GetMoveSpeed() {
        return (float)(UpgradeValue<float>)moveSpeed;
    }
    /// <summary>
    /// Lid_Blocker calls this on every enemy block; it does nothing here, so subclasses can react.
    /// </summary>
    public virtual void DoBlock()
    {

    }
}
