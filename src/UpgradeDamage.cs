/*
 * Holds a damage type that upgrade levels either replace (Override) or combine into by bitwise or
 * (Mask). Unlocks are flipped through the base class by level, and Value reads the active ones
 * each time it is asked. Configure builds the unlock list from a sequence of per-level types,
 * while the constructors take the unlock values directly.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeDamage : UpgradeValue<CombatSystem.Damage_Type>
{
    public enum Operation
    {
        Override,
        Mask
    }

    [Serializable]
    public class DamageUnlock : UpgradeValue<CombatSystem.Damage_Type>.GenericUnlock
    {
        [SerializeField]
        private CombatSystem.Damage_Type value;

        public override CombatSystem.Damage_Type Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

    }

    
    [SerializeField]
    private Operation operation;

    [SerializeField]
    private DamageUnlock[] upgrades = new DamageUnlock[0];

    public Operation Op
    {
        get { return this.operation; }
        set { this.operation = value; }
    }

    /// <summary>
    /// Override returns Base until some unlock is active, then the last active unlock's type in
    /// array order. Mask returns Base or'd with every active unlock's type; with none active,
    /// Modifier is the enum's zero value, leaving Base.
    /// </summary>
    public override CombatSystem.Damage_Type Value
    {
        get
        {
            bool allDeactivated = true;
            foreach(var up in this.Upgrades) if(up.Activated) {
                allDeactivated = false;
                    break;
                } 

            switch(this.Op) {
                case Operation.Override: return (allDeactivated
                                                    ? this.Base
                                                    : this.Modifier);
                case Operation.Mask:     return Base|this.Modifier;
            }

            throw new InvalidOperationException("Unknown UpgradeDamage operation '" + this.Op + "'");
        }
    }

    protected override GenericUnlock[] Upgrades
    {
        get { return this.upgrades; }
        set { this.upgrades = (DamageUnlock[]) value; }
    }

    public UpgradeDamage()
    {
    }

    /// <summary>
    /// The shorter constructors default to Override.
    /// </summary>
    public UpgradeDamage(CombatSystem.Damage_Type value)
        : this(value, Operation.Override)
    {
    }

    public UpgradeDamage(CombatSystem.Damage_Type value, Operation operation)
    {
        this.Base = value;
        this.Op = operation;
    }

    public UpgradeDamage(CombatSystem.Damage_Type value, params CombatSystem.Damage_Type[] upgrades)
        : this(value, Operation.Override, upgrades)
    {
    }

    /// <summary>
    /// Unlock i gets upgrades[i] unchanged at level i and stays inactive until ActivateLevel.
    /// </summary>
    public UpgradeDamage(CombatSystem.Damage_Type value, Operation operation, params CombatSystem.Damage_Type[] upgrades)
    {
        this.Base = value;
        this.Op = operation;
        this.Upgrades = new DamageUnlock[upgrades.Length];

        for(int i = 0; i < upgrades.Length; i++) {
            this.Upgrades[i] = new DamageUnlock
                               {
                                   Level = i,
                                   Activated = false,
                                   Value = upgrades[i]
                               };
        }
    }

    /// <summary>
    /// The first value is not repeated in the upgrades
    /// </summary>
    public void Configure(CombatSystem.Damage_Type[] values)
    {
        // Empty input is logged as an error rather than thrown, leaving PHYSICAL and no unlocks.
        if(values.Length == 0) {
            this.Base = CombatSystem.Damage_Type.PHYSICAL;
            this.Upgrades = new DamageUnlock[0];
            Debug.LogError("No values to set");
            return;
        }

        this.Base = values[0];

        // Runs of equal types collapse: values[i+1] becomes an unlock at level i only if it
        // differs from the last kept type. For [x, x, y, x], Base is x, with unlocks y at level 1
        // and x at level 2.
        var list = new System.Collections.Generic.List<DamageUnlock>();
        var prev = this.Base;
        for(int i = 0; i < (values.Length)-1; i++) {
            if(values[i+1] != prev) {
                var unlock = new DamageUnlock {
                                                 Level = i,
                                                 Activated = false,
                                                 Value = values[i+1]
                                             };

                prev = unlock.Value;
                list.Add(unlock);
            }
        }

        this.Upgrades = list.ToArray();
    }

    /// <summary>
    /// Override ignores the accumulator, so each active unlock replaces the one before; Mask
    /// accumulates every active type.
    /// </summary>
    protected override CombatSystem.Damage_Type CalculateMod(CombatSystem.Damage_Type acc, CombatSystem.Damage_Type value)
    {
        switch(this.Op) {
            case Operation.Override: return value;
            case Operation.Mask:     return acc | value;
        }

        throw new InvalidOperationException("Unknown UpgradeDamageType operation '" + this.Op + "'");
    }
}
