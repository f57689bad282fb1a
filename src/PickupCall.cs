/*
 * Routes weapon and body-part pickups to the scene's single pickup menu. Awake registers the
 * component as a static instance, and the static pickup methods pass the player from
 * Level_Controller, with that player's current equipment, to the instance's menu.
 */
using UnityEngine;

public sealed class PickupCall : MonoBehaviour
{
    private static PickupCall instance;
    public static PickupCall Instance
    {
        get { return instance; }
    }
    private void Awake()
    {
        // A second component throws here, so the first registered one stays the instance.
        if (instance != null)
        {
            throw new System.InvalidOperationException("Only one instance of PickupMenu can be present in the scene");
        }
        instance = this;
    }

    private void OnDestroy()
    {
        // Only the registered component clears the slot, so destroying a rejected duplicate keeps
        // the original.
        if (instance == this)
        {
            instance = null;
        }
    }
    public PickupMenu pickupMenu;

    public static void PickupWeapon(CollectibleWeapon weapon)
    {
        Player_CharacterController player = Level_Controller.player;
        PickupMenu menu = instance.pickupMenu;
        menu.PickupWeapon(weapon, player.leftWeapon, player.defaultWeapon, player.rightWeapon);
    }

    public static void PickupBodypart(CollectiblePart part)
    {
        Player_CharacterController player = Level_Controller.player;
        PickupMenu menu = instance.pickupMenu;
        // Each body-part type passes the name of the menu's matching empty-slot object. WEAPON
        // parts are cast to CollectibleWeapon and handled as in PickupWeapon.
        switch (part.partType)
        {
            case CollectiblePart.PartType.HEAD:
                menu.PickupBodypart(part, player.EquippedParts, menu.noHead.name);
                break;
            case CollectiblePart.PartType.BODY:
                menu.PickupBodypart(part, player.EquippedParts, menu.noBody.name);
                break;
            case CollectiblePart.PartType.ARM:
                menu.PickupBodypart(part, player.EquippedParts, menu.noArms.name);
                break;
            case CollectiblePart.PartType.LEG:
                menu.PickupBodypart(part, player.EquippedParts, menu.noLegs.name);
                break;
            case CollectiblePart.PartType.WEAPON:
                menu.PickupWeapon((CollectibleWeapon)part, player.leftWeapon, player.defaultWeapon, player.rightWeapon);
                break;
            default:
                // Unknown types are only logged, and no menu call is made.
                Debug.LogError("Unsupported part type '" + part.partType + "' for pickup menu");
                break;
        }
    }
}
