/*
 * Attack state that throws the launcher's ready projectile once, when the attack's progress
 * reaches launchPoint. For example, duration 1 and launchPoint 0.8 throw at 0.8 s.
 */
using UnityEngine;

public class Launch_CharacterAttack : AdvancedWeaponAttack
{
    public LaunchableWeaponController launcher;
    public int launchType;
    public float launchPoint = 0.8f;
    private bool launched;
    
    
    public override bool CheckSet()
    {
        return launcher.canLaunch && base.CheckSet();
    }

    public override void SetAttack()
    {
        base.SetAttack();
        launched = false;
    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();
        if (currentTimeInOperation / duration >= launchPoint && !launched)
        {
            launcher.SetLaunched(launchType, target);
            launched = true;
            // Restores full strength after the throw, so a later throw does not reuse a partial
            // hold amount.
            launcher.launchAmount = 1;
        }
    }
}
