/*
 * Lowers the strength of attacks that hit the player by the strengthUpgrade level through the
 * HitByAttack hook. Each upgrade step drops the strength one level, stopping at SCRATCH.
 */
using UnityEngine;

public class PoliceLegs : CollectiblePart {
    public UpgradeInt strengthUpgrade;

    protected override IUpgradableValue[] UpgradeValues 
    { get { return new IUpgradableValue[] { strengthUpgrade }; } }

    /// <summary>
    /// Reads the current upgrade as an int and maps the incoming strength through GetNewStrength.
    /// </summary>
    public override CombatSystem.Hit_Strength HitByAttack(CombatSystem.Hit_Strength strength)
    {
        return GetNewStrength(strength, (int)strengthUpgrade);
    }

    /// <summary>
    /// Steps the strength down by the upgrade count along HARD, MEDIUM, SOFT, SCRATCH, stopping at
    /// SCRATCH. For example, HARD with upgrade 2 gives SOFT, and MEDIUM with upgrade 5 gives
    /// SCRATCH. SCRATCH stays SCRATCH at any level.
    /// </summary>
    private CombatSystem.Hit_Strength GetNewStrength(CombatSystem.Hit_Strength st, int upgrade)
    {
        switch(st)
        {
            case CombatSystem.Hit_Strength.SCRATCH:
                return CombatSystem.Hit_Strength.SCRATCH;
            case CombatSystem.Hit_Strength.SOFT:
                switch(upgrade)
                {
                    case 0:
                        return CombatSystem.Hit_Strength.SOFT;
                    default:
                        return CombatSystem.Hit_Strength.SCRATCH;
                }
            case CombatSystem.Hit_Strength.MEDIUM:
                switch(upgrade)
                {
                    case 0:
                        return CombatSystem.Hit_Strength.MEDIUM;
                    case 1:
                        return CombatSystem.Hit_Strength.SOFT;
                    default:
                        return CombatSystem.Hit_Strength.SCRATCH;
                }
            case CombatSystem.Hit_Strength.HARD:
                switch(upgrade)
                {
                    case 0:
                        return CombatSystem.Hit_Strength.HARD;
                    case 1:
                        return CombatSystem.Hit_Strength.MEDIUM;
                    case 2:
                        return CombatSystem.Hit_Strength.SOFT;
                    default:
                        return CombatSystem.Hit_Strength.SCRATCH;
                }
            // Any other strength, including UNBLOCKABLE, is returned as UNBLOCKABLE and so is not
            // reduced.
            default:
                return CombatSystem.Hit_Strength.UNBLOCKABLE;
        }
    }
}
