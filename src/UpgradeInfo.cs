/*
 * Describes one upgrade level: its level number, cost, name and description, icons for both states
 * and whether it is acquired. Changing Acquired notifies the OnAcquireChanged handler.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeInfo
{
    [SerializeField]
    private int level;

    [SerializeField]
    private int cost;

    [SerializeField]
    private string name;

    [SerializeField]
    private string description;

    [SerializeField]
    private bool acquired;

    [SerializeField]
    private Texture2D icon;

    [SerializeField]
    private Texture2D iconUnacquired;

    public int Level
    {
        get { return this.level; }
        set { this.level = value; }
    }

    public int Cost
    {
        get { return this.cost; }
        set { this.cost = value; }
    }

    public string Name
    {
        get { return this.name; }
        set { this.name = value; }
    }

    public string Description
    {
        get { return this.description; }
        set { this.description = value; }
    }

    public bool Acquired
    {
        get { return this.acquired; }
        // The handler runs only on a real change and receives the level and the new state; setting
        // the same value again is silent.
        set
        {
            var prev = this.acquired;
            this.acquired = value;

            if(prev != this.acquired && this.OnAcquireChanged != null) {
                this.OnAcquireChanged(this.Level, this.acquired);
            }
        }
    }

    public Texture2D Icon
    {
        get { return this.icon; }
        set { this.icon = value; }
    }

    public Texture2D IconUnacquired
    {
        get { return this.iconUnacquired; }
        set { this.iconUnacquired = value; }
    }

    /// <summary>
    /// A single delegate field; assigning it replaces any earlier handler.
    /// </summary>
    public Action<int, bool> OnAcquireChanged;
}
