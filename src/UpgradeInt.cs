/*
 * Stores an integer plus upgrade unlocks that add to it or override it, and turns a list of
 * per-level targets into those unlocks. Add unlocks hold deltas summed into Modifier. Override
 * unlocks hold absolute values, and the last active one in array order becomes Modifier.
 */
using System;
using UnityEngine;

/// <summary>
/// A whole number that upgrade levels raise or replace; Value is Base plus Modifier, or the override alone.
/// </summary>
[Serializable]
public class UpgradeInt : UpgradeValue<int>
{
    public enum Operation
    {
        Add,
        Override
    }

    [Serializable]
    public class IntUnlock : UpgradeValue<int>.GenericUnlock
    {
        [SerializeField]
        private int value;

        public override int Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }

    
    [SerializeField]
    private Operation operation;

    [SerializeField]
    private IntUnlock[] upgrades = new IntUnlock[0];

    public Operation Op
    {
        get { return this.operation; }
        set { this.operation = value; }
    }

    public override int Value
    {
        // With Override and any level acquired this is the override value alone: Base 3 with an
        // override of 5 reads as 5.
        get
        {
            // With Override and nothing active, Modifier is 0, so the fallback below returns Base
            // unchanged.
            if(this.operation == Operation.Override && this.upgrades != null && Array.Exists(this.upgrades, u => u != null && u.Activated)) {
                return this.Modifier;
            }

            return this.Base + this.Modifier;
        }
    }

    protected override GenericUnlock[] Upgrades
    {
        get { return this.upgrades; }
        set { this.upgrades = (IntUnlock[]) value; }
    }

    public UpgradeInt()
    {
    }

    /// <summary>
    /// The shorter constructors default to Add.
    /// </summary>
    public UpgradeInt(int value)
        : this(value, Operation.Add)
    {
    }

    public UpgradeInt(int value, Operation operation)
    {
        this.Base = value;
        this.Op = operation;
    }

    public UpgradeInt(int value, params int[] upgrades)
        : this(value, Operation.Add, upgrades)
    {
    }

    /// <summary>
    /// Unlock i stores upgrades[i] as given at level i, so with Add these are deltas, not targets.
    /// </summary>
    public UpgradeInt(int value, Operation operation, params int[] upgrades)
    {
        this.Base = value;
        this.Op = operation;
        this.Upgrades = new IntUnlock[upgrades.Length];

        for(int i = 0; i < upgrades.Length; i++) {
            this.Upgrades[i] = new IntUnlock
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
    /// <param name="values"></param>
    public void Configure(int[] values)
    {
        // Empty input logs an error and leaves Base 0 with no unlocks instead of throwing.
        if(values.Length == 0) {
            this.Base = 0;
            this.Upgrades = new IntUnlock[0];
            Debug.LogError("No values to set");
            return;
        }

        this.Base = values[0];

        var list = new System.Collections.Generic.List<IntUnlock>();
        var prev = this.Base;
        // Each value differing from the running total becomes an unlock at level i; repeats are
        // skipped, leaving that level without an unlock. Add example: [3, 5, 5, 9] gives Base 3,
        // +2 at level 0 and +4 at level 2, so with both active Value is 9.
        for(int i = 0; i < (values.Length)-1; i++) {
            if(values[i+1] != prev) {
                var unlock = new IntUnlock {
                                                 Level = i,
                                                 Activated = false,
                                               };

                switch(this.Op) {
                    case Operation.Add:
                        unlock.Value = values[i + 1] - prev;
                        prev += unlock.Value;
                        break;
                    case Operation.Override:
                        // Override stores the absolute value, which Value then reports alone.
                        unlock.Value = values[i + 1];
                        prev = unlock.Value;
                        break;
                }

                list.Add(unlock);
            }
        }

        this.Upgrades = list.ToArray();
    }

    /// <summary>
    /// Add keeps a running sum; Override discards the accumulator, so a later active unlock
    /// replaces an earlier one.
    /// </summary>
    protected override int CalculateMod(int acc, int value)
    {
        switch(this.Op) {
            case Operation.Add:      return acc + value;
            case Operation.Override: return value;
        }

        throw new InvalidOperationException("Unknown UpgradeInt operation '" + this.Op + "'");
    }
}
