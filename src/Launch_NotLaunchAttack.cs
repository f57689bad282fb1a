/*
 * Weapon attack that is allowed only while the launcher has a projectile ready.
 */
using UnityEngine;

public class Launch_NotLaunchAttack : AdvancedWeaponAttack
{
    public LaunchableWeaponController launcher;

    public override bool CheckSet()
    {
        return launcher.canLaunch && base.CheckSet();
    }
}
