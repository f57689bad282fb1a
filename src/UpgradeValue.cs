/*
 * Base for values that change as upgrade levels are activated: subclasses supply the unlock array,
 * the combining step and how Value uses Base and Modifier. ActivateLevel and DeactivateLevel flip
 * unlocks by level. They and the Base setter push the new Value through a behavior subject to
 * observers.
 */
using System;
using SimpleRx;
using UnityEngine;

[Serializable]
public abstract class UpgradeValue<T> : SimpleRx.IObservable<T>, IUpgradableValue
{
    [Serializable]
    public abstract class GenericUnlock
    {
        [SerializeField]
        private int level;

        [SerializeField]
        private bool activated;

        public int Level
        {
            get { return this.level; }
            set { this.level = value; }
        }

        public bool Activated
        {
            get { return this.activated; }
            set { this.activated = value; }
        }

        public abstract T Value { get; set; }
    }

    
    protected abstract GenericUnlock[] Upgrades { get; set; }

    [SerializeField]
    private T baseValue = default(T);

    public T Base
    {
        get { return this.baseValue; }
        set
        {
            this.baseValue = value;
            this.subject.OnNext(this.Value);
        }
    }

    /// <summary>
    /// Folds CalculateMod over the active unlocks in array order, starting from default(T); with
    /// none active the result is default(T).
    /// </summary>
    public T Modifier
    {
        get
        {
            T mod = default(T);

            foreach(var unlock in this.Upgrades) {
                if(unlock.Activated) {
                mod = CalculateMod(mod, unlock.Value);
                }
            }

            return mod;
        }
    }

    public abstract T Value { get; }

    public void ActivateLevel(int level)
    {
        // Only the first unlock with a matching level is changed; an unknown level changes nothing
        // but still republishes Value.
        foreach(var unlock in this.Upgrades) {
            if(unlock.Level == level) {
                unlock.Activated = true;
                break;
            }
        }

        this.subject.OnNext(this.Value);
    }

    public void DeactivateLevel(int level)
    {
        foreach(var unlock in this.Upgrades) {
            if(unlock.Level == level) {
                unlock.Activated = false;
                break;
            }
        }

        this.subject.OnNext(this.Value);
    }

    public IDisposable Subscribe(SimpleRx.IObserver<T> observer)
    {
        this.subject.OnNext(this.Value);
        return this.subject.Subscribe(observer);
    }

    /// <summary>
    /// Lets an instance be used directly where a T is expected, reading Value at that moment.
    /// </summary>
    public static implicit operator T(UpgradeValue<T> value)
    {
        return value.Value;
    }

    protected abstract T CalculateMod(T acc, T value);

    /// <summary>
    /// Starts at default(T); the current Value is published before each new subscriber attaches.
    /// </summary>
    private SimpleRx.Subjects.BehaviorSubject<T> subject = new SimpleRx.Subjects.BehaviorSubject<T>(default(T));
}
