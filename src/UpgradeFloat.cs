/*
 * Holds a float that upgrade levels scale, add to or replace. Every operation is expressed through
 * Modifier so that Value is simply Base plus Modifier. Multiply adds Base times each active
 * factor, Add sums the active deltas, and Override yields the active value minus Base. Configure
 * converts a list of absolute per-level values into the per-operation form.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeFloat : UpgradeValue<float>
{
    public enum Operation
    {
        Multiply,
        Add,
        Override
    }

    [Serializable]
    public class FloatUnlock : UpgradeValue<float>.GenericUnlock
    {
        [SerializeField]
        private float value;

        public override float Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }

    
    [SerializeField]
    private Operation operation;

    [SerializeField]
    private FloatUnlock[] upgrades = new FloatUnlock[0];

    public Operation Op
    {
        get { return this.operation; }
        set { this.operation = value; }
    }

    public override float Value
    {
        get { return this.Base + this.Modifier; }
    }

    protected override GenericUnlock[] Upgrades
    {
        get { return this.upgrades; }
        set { this.upgrades = (FloatUnlock[]) value; }
    }

    public UpgradeFloat()
    {
    }

    /// <summary>
    /// The shorter constructors default to Multiply, and their unlock values are taken in that
    /// operation's form, not as absolute targets.
    /// </summary>
    public UpgradeFloat(float value)
        : this(value, Operation.Multiply)
    {
    }

    public UpgradeFloat(float value, Operation operation)
    {
        this.Base = value;
        this.Op = operation;
    }

    public UpgradeFloat(float value, params float[] upgrades)
        : this(value, Operation.Multiply, upgrades)
    {
    }

    public UpgradeFloat(float value, Operation operation, params float[] upgrades)
    {
        this.Base = value;
        this.Op = operation;
        this.Upgrades = new FloatUnlock[upgrades.Length];

        for(int i = 0; i < upgrades.Length; i++) {
            this.Upgrades[i] = new FloatUnlock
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
    public void Configure(params float[] values)
    {
        if(values.Length == 0) {
            this.Base = 0;
            this.Upgrades = new FloatUnlock[0];
            Debug.LogError("No values to set");
            return;
        }

        this.Base = values[0];

        var list = new System.Collections.Generic.List<FloatUnlock>();
        var prev = this.Base;
        for(int i = 0; i < (values.Length)-1; i++) {
            // Steps within 0.001 of the running value count as unchanged and make no unlock.
            if(Math.Abs(values[i + 1] - prev) > 0.001f) {
                var unlock = new FloatUnlock {
                                                 Level = i,
                                                 Activated = false,
                                               };

                // prev tracks the value reached so far, so each unlock stores only its own step.
                // Multiply example: [10, 15, 20] gives Base 10 and factors 0.5 and 0.5; with both
                // active, Modifier is 5 + 5 and Value is 20.
                switch(this.Op) {
                    case Operation.Multiply:
                        unlock.Value = (values[i + 1] - prev)/this.Base;

                        prev += this.Base*unlock.Value;
                        break;
                    case Operation.Add:
                        unlock.Value = values[i + 1] - prev;

                        prev += unlock.Value;
                        break;
                    case Operation.Override:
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
    /// With Override the accumulator is dropped, so the last active unlock in array order decides;
    /// subtracting Base cancels the Base that Value adds back.
    /// </summary>
    protected override float CalculateMod(float acc, float value)
    {
        switch(this.Op) {
            case Operation.Multiply: return acc + (this.Base*value);
            case Operation.Add:      return acc + value;
            case Operation.Override: return value - this.Base;
        }

        throw new InvalidOperationException("Unknown UpgradeFloat operation '" + this.Op + "'");
    }
}
