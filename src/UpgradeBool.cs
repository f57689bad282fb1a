/*
 * Holds a bool whose upgrade levels each carry a bool, combined by And, Or or Xor. Value is Base
 * while no unlock is active. Once any unlock is active, Value is the fold of the active unlocks'
 * values, starting from false, in array order. ActivateLevel and DeactivateLevel from the base
 * class flip those unlocks.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeBool : UpgradeValue<bool>
{
    public enum Operation
    {
        And,
        Or,
        Xor
    }

    [Serializable]
    public class BoolUnlock : UpgradeValue<bool>.GenericUnlock
    {
        [SerializeField]
        private bool value;

        public override bool Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }

    
    [SerializeField]
    private Operation operation;

    [SerializeField]
    private BoolUnlock[] upgrades = new BoolUnlock[0];

    public Operation Op
    {
        get { return this.operation; }
        set { this.operation = value; }
    }

    /// <summary>
    /// Example with Or: Base false and unlocks true (active) and false (inactive) give Modifier
    /// false || true = true, so Value is true.
    /// </summary>
    public override bool Value
    {
        get
        {
            bool allDeactivated = true;
            foreach(var up in this.Upgrades) if(up.Activated) {
                    allDeactivated = false;
                    break;
                } 

            return (allDeactivated
                       ? this.Base
                       : this.Modifier);
        }
    }

    protected override GenericUnlock[] Upgrades
    {
        get { return this.upgrades; }
        set { this.upgrades = (BoolUnlock[]) value; }
    }

    public UpgradeBool()
    {
    }

    /// <summary>
    /// Both shorter constructors default to Or.
    /// </summary>
    public UpgradeBool(bool value)
        : this(value, Operation.Or)
    {
    }

    public UpgradeBool(bool value, Operation operation)
    {
        this.Base = value;
        this.Op = operation;
    }

    public UpgradeBool(bool value, params bool[] values)
        : this(value, Operation.Or, values)
    {
    }

    /// <summary>
    /// Unlock i holds values[i] as is at level i, and every unlock starts inactive.
    /// </summary>
    public UpgradeBool(bool value, Operation operation, params bool[] values)
    {
        this.Base = value;
        this.Op = operation;
        this.Upgrades = new BoolUnlock[values.Length];

        for(int i = 0; i < values.Length; i++) {
            this.Upgrades[i] = new BoolUnlock
                               {
                                   Level = i,
                                   Activated = false,
                                   Value = values[i]
                               };
        }
    }

    /// <summary>
    /// The first value is not repeated in the upgrades
    /// </summary>
    /// <param name="values"></param>
    public void Configure(bool[] values)
    {
        if(values.Length == 0) {
            this.Base = false;
            this.Upgrades = new BoolUnlock[0];
            Debug.LogError("No values to set");
            return;
        }

        this.Base = values[0];

        // Only changes make unlocks: each value differing from the one before it becomes an unlock
        // at level i, its index minus one. For [false, false, true], Base is false and one unlock
        // at level 1 holds true, so level 0 has no unlock.
        var list = new System.Collections.Generic.List<BoolUnlock>();
        var prev = this.Base;
        for(int i = 0; i < (values.Length)-1; i++) {
            if(values[i+1] != prev) {
                var unlock = new BoolUnlock {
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
    /// Any other Op value falls through the switch to the exception.
    /// </summary>
    protected override bool CalculateMod(bool acc, bool value)
    {
        switch(this.Op) {
            case Operation.And:     return acc && value;
            case Operation.Or:      return acc || value;
            case Operation.Xor:     return acc ^ value;
        }

        throw new InvalidOperationException("Unknown UpgradeBool operation '" + this.Op + "'");
    }
}
