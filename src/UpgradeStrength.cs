/*
 * Holds a hit strength that upgrade levels either swap out (Override) or merge in with bitwise or
 * (Mask). The base class toggles unlocks by level and publishes the new Value, and Value itself is
 * recomputed from the unlock flags on each read. Configure derives the unlocks from a per-level
 * list of strengths, while the parameterised constructors take them verbatim.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeStrength : UpgradeValue<CombatSystem.Hit_Strength>
{
    public enum Operation
    {
        Override,
        Mask
    }

    [System.Serializable]
    public class StrengthUnlock : UpgradeValue<CombatSystem.Hit_Strength>.GenericUnlock
    {
        [SerializeField]
        private CombatSystem.Hit_Strength value;

        public override CombatSystem.Hit_Strength Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }

    
    [SerializeField]
    private Operation operation;

    [SerializeField]
    private StrengthUnlock[] upgrades = new StrengthUnlock[0];

    public Operation Op
    {
        get { return this.operation; }
        set { this.operation = value; }
    }

    /// <summary>
    /// Override gives Base while every unlock is inactive, otherwise the last active unlock's
    /// strength in array order. Mask gives Base or'd with all active strengths; with none active,
    /// Modifier stays at the enum's zero value and the result is just Base.
    /// </summary>
    public override CombatSystem.Hit_Strength Value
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

            throw new System.InvalidOperationException("Unknown UpgradeStrength operation '" + this.Op + "'");
        }
    }

    protected override GenericUnlock[] Upgrades
    {
        get { return this.upgrades; }
        set { this.upgrades = (StrengthUnlock[]) value; }
    }

    public UpgradeStrength()
    {
    }

    /// <summary>
    /// Constructors without an operation use Override.
    /// </summary>
    public UpgradeStrength(CombatSystem.Hit_Strength value)
        : this(value, Operation.Override)
    {
    }

    public UpgradeStrength(CombatSystem.Hit_Strength value, Operation operation)
    {
        this.Base = value;
        this.Op = operation;
    }

    public UpgradeStrength(CombatSystem.Hit_Strength value, params CombatSystem.Hit_Strength[] upgrades)
        : this(value, Operation.Override, upgrades)
    {
    }

    /// <summary>
    /// Each entry becomes an inactive unlock whose level equals its index.
    /// </summary>
    public UpgradeStrength(CombatSystem.Hit_Strength value, Operation operation, params CombatSystem.Hit_Strength[] upgrades)
    {
        this.Base = value;
        this.Op = operation;
        this.Upgrades = new StrengthUnlock[upgrades.Length];

        for(int i = 0; i < upgrades.Length; i++) {
            this.Upgrades[i] = new StrengthUnlock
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
    public void Configure(CombatSystem.Hit_Strength[] values)
    {
        // An empty list is reported with an error log, not an exception, and leaves SCRATCH with
        // no unlocks.
        if(values.Length == 0) {
            this.Base = CombatSystem.Hit_Strength.SCRATCH;
            this.Upgrades = new StrengthUnlock[0];
            Debug.LogError("No values to set");
            return;
        }

        this.Base = values[0];

        // An unlock is added only when the strength changes from the last kept one, at level i for
        // values[i+1]. For [a, b, b, c], Base is a, unlock b sits at level 0 and c at level 2.
        // Level 1 has no unlock, so activating it changes nothing.
        var list = new System.Collections.Generic.List<StrengthUnlock>();
        var prev = this.Base;
        for(int i = 0; i < (values.Length)-1; i++) {
            if(values[i+1] != prev) {
                var unlock = new StrengthUnlock {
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
    /// Override keeps only the current unlock's value, so later active unlocks win; Mask ors each
    /// active strength into the accumulator.
    /// </summary>
    protected override CombatSystem.Hit_Strength CalculateMod(CombatSystem.Hit_Strength acc, CombatSystem.Hit_Strength value)
    {
        switch(this.Op) {
            case Operation.Override: return value;
            case Operation.Mask:     return acc | value;
        }

        throw new System.InvalidOperationException("Unknown UpgradeStrengthType operation '" + this.Op + "'");
    }
}
