/*
 * Lowers an enemy's three hit resistances by damageAmm while active, tints the enemy every update
 * and restores both on end. A second copy on the same enemy does not stack; it gives its duration
 * to an existing copy instead.
 */
using UnityEngine;

public class Enemy_Damage_Modifier : Enemy_Modifier
{
    public int damageAmm = 2;
    public Color modColor = Color.white;

    public override void DoInit(Enemy_CharacterController enemy)
    {
        Enemy_Damage_Modifier multipleMod = null;
        // This starting value sits far above any expected elapsed time, so the first matching copy
        // is taken and the loop then keeps the copy with the least elapsed time.
        float lesserTime = 100000;
        foreach (Enemy_Modifier mods in enemy.modifiers)
        {
            if (mods.GetType() == GetType() && mods != this)
            {
                if (mods.timeEllapsed < lesserTime)
                {
                    lesserTime = mods.timeEllapsed;
                    multipleMod = (Enemy_Damage_Modifier)mods;
                }
            }
        }
        if (multipleMod != null)
        {
            // Example: an existing copy of 3 s length absorbs a new 3 s copy and runs 6 s. The new
            // copy's zeroed damage makes its own init and end change nothing.
            multipleMod.modifierLength += modifierLength;
            modifierLength = 0;
            damageAmm = 0;
        }
        enemy.physicalHitResistance = enemy.physicalHitResistance - damageAmm;
        enemy.plasmaHitResistance = enemy.plasmaHitResistance - damageAmm;
        enemy.electricalHitResistance = enemy.electricalHitResistance - damageAmm;
    }
    public override void DoUpdate(Enemy_CharacterController enemy)
    {
        enemy.SetMaterialColor(modColor);
    }

    public override void DoEnd(Enemy_CharacterController enemy)
    {
        enemy.physicalHitResistance = enemy.physicalHitResistance + damageAmm;
        enemy.plasmaHitResistance = enemy.plasmaHitResistance + damageAmm;
        enemy.electricalHitResistance = enemy.electricalHitResistance + damageAmm;
        enemy.SetMaterialColor(Color.white);
    }
}
