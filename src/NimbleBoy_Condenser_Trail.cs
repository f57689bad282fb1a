/*
 * WeaponTrail subclass that calls UpdateTrail in LateUpdate, but only while emit is set.
 */
using UnityEngine;

public class NimbleBoy_Condenser_Trail : WeaponTrail
{
    public bool collides;
    public int damageAmmount = 1;
    public CombatSystem.Hit_Strength damageStrength;
    public CombatSystem.Damage_Type damageType;

    float timeSinceCheck;
    float timeToDamage = 0.75f;

    void LateUpdate()
    {
        if (emit)
        {
            UpdateTrail();
        }
    }

}
