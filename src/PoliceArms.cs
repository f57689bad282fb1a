/*
 * While this part is held, it raises the strength of the player's current-state attacks by the
 * strengthUpgrade level and remembers each original strength so it can be put back. UpdatePart
 * drives the cycle: whenever the player's current state differs from stateSet, UnSet restores the
 * remembered strengths and then Set upgrades the current state's attacks. The modified flag pairs
 * the two calls, so attacks are not upgraded twice in a row and are not restored unless they were
 * first changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoliceArms : CollectiblePart 
{
    CharacterState stateSet;
    /// <summary>
    /// Filled together by Set. The dictionary holds each changed attack's strength from before the
    /// upgrade, and UnSet reads it back for every attack in the list.
    /// </summary>
    List<Player_Attack> attacksModified;
    Dictionary<Player_Attack, CombatSystem.Hit_Strength> originalStrengths;
    bool modified;

    public UpgradeInt strengthUpgrade;

    protected override IUpgradableValue[] UpgradeValues
    {
        get 
        { 
            return new IUpgradableValue[1] {strengthUpgrade}; 
        }
    }
    public override void UpdatePart()
    {
        if(Level_Controller.player.currentState != stateSet)
        {
            UnSet();
            Set();
        }
    }

    void UnSet()
    {
        if(modified)
        {
            modified = false;
            foreach(Player_Attack attack in attacksModified)
            {
                attack.attack_Strength = originalStrengths[attack];
            }
        }
    }

    void Set()
    {
        if(!modified)
        {
            modified = true;
            // New collections are made on each Set, so attacks changed by an earlier Set are not
            // carried over.
            attacksModified = new List<Player_Attack>();
            originalStrengths = new Dictionary<Player_Attack, CombatSystem.Hit_Strength>();
            foreach(var attack in Level_Controller.player.currentState.attacks)
            {
                // Only attacks whose strength casts to an int below 4 are changed. Other attacks
                // are left as they are and are not restored later.
                if((int)attack.attack_Strength < 4)
                {
                    attacksModified.Add(attack);
                    // Dictionary.Add throws if the same attack object appears twice in the state's
                    // attack list.
                    originalStrengths.Add(attack, attack.attack_Strength);
                    attack.attack_Strength = Upgrade(attack.attack_Strength, (int)strengthUpgrade);
                }
            }
        }
    }

    /// <summary>
    /// Steps the strength up by the upgrade count along SCRATCH, SOFT, MEDIUM, HARD, and anything
    /// past HARD becomes UNBLOCKABLE. For example, SCRATCH with upgrade 2 gives MEDIUM, and MEDIUM
    /// with upgrade 3 gives UNBLOCKABLE. Upgrade values not listed, including negative ones, fall
    /// to the default branch.
    /// </summary>
    CombatSystem.Hit_Strength Upgrade(CombatSystem.Hit_Strength st, int upgrade)
    {
        switch(st)
        {
            case CombatSystem.Hit_Strength.SCRATCH:
                switch(upgrade)
                {
                    case 0:
                        return CombatSystem.Hit_Strength.SCRATCH;
                    case 1:
                        return CombatSystem.Hit_Strength.SOFT;
                    case 2:
                        return CombatSystem.Hit_Strength.MEDIUM;
                    case 3:
                        return CombatSystem.Hit_Strength.HARD;
                    default:
                        return CombatSystem.Hit_Strength.UNBLOCKABLE;
                }
            case CombatSystem.Hit_Strength.SOFT:
                switch(upgrade)
                {
                    case 0:
                        return CombatSystem.Hit_Strength.SOFT;
                    case 1:
                        return CombatSystem.Hit_Strength.MEDIUM;
                    case 2:
                        return CombatSystem.Hit_Strength.HARD;
                    default:
                        return CombatSystem.Hit_Strength.UNBLOCKABLE;
                }
            case CombatSystem.Hit_Strength.MEDIUM:
                switch(upgrade)
                {
                    case 0:
                        return CombatSystem.Hit_Strength.MEDIUM;
                    case 1:
                        return CombatSystem.Hit_Strength.HARD;
                    default:
                        return CombatSystem.Hit_Strength.UNBLOCKABLE;
                }
            case CombatSystem.Hit_Strength.HARD:
                switch(upgrade)
                {
                    case 0:
                        return CombatSystem.Hit_Strength.HARD;
                    default:
                        return CombatSystem.Hit_Strength.UNBLOCKABLE;
                }
            // Any other input strength, including UNBLOCKABLE, comes back as UNBLOCKABLE.
            default:
                return CombatSystem.Hit_Strength.UNBLOCKABLE;
        }
    }
}
