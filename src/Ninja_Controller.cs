using UnityEngine;

public class Ninja_Controller : Telly_Controller {

    /// <summary>
    /// Change upgrades here if New Upgrade System is available when used
    /// </summary>
    public CollectibleWeapon weaponLeft;
    public CollectibleWeapon weaponMain;
    public CollectibleWeapon weaponRight;

    /// <summary>
    /// Collecting this character also fits its three weapons in the left, normal and right slots.
    /// </summary>
    public override void PartIsCollected()
    {
        base.PartIsCollected();

        Level_Controller.player.SetNewPart(weaponLeft, Player_CharacterController.Weapon_Places.LEFT);
        Level_Controller.player.SetNewPart(weaponMain, Player_CharacterController.Weapon_Places.NORMAL);
        Level_Controller.player.SetNewPart(weaponRight, Player_CharacterController.Weapon_Places.RIGHT);

    }
}
