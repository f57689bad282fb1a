/*
 * Keeps a component's list of upgrade levels in sync with each registered upgradable value. Each
 * UpgradeInfo's acquire callback is wired to UpgradeActivationChanged. That handler pushes the
 * level's new state into the registered values and then refreshes the sibling CollectiblePart.
 * Registering a value applies the current acquired states to it at once, and editor validation
 * repairs duplicate or out-of-range levels before resyncing.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class UpgradeManager : MonoBehaviour
{
    [SerializeField]
    private UpgradeInfo[] upgrades = new UpgradeInfo[0];

	void Awake () {
        // Rewires each entry's callback when the count differs from prevUpgradesCount.
        if(this.Upgrades.Length != prevUpgradesCount) 
        {
            for(int i = 0; i < this.Upgrades.Length; i++) 
            {
                this.Upgrades[i].OnAcquireChanged = UpgradeActivationChanged;
            }
        }	        
	}

    public UpgradeInfo[] Upgrades {
        set {
            upgrades = value;
                        
            for(int i = 0; i < upgrades.Length; i++)
            {
                upgrades[i].OnAcquireChanged = UpgradeActivationChanged;
            }
        }

        get { return upgrades;  }
}

    public int Total { get { return this.Upgrades.Length; } }
    /// <summary>
    /// Acquired is derived as Total minus Pending, so both depend on the same Acquired flags.
    /// </summary>
    public int Acquired { get { return this.Total - this.Pending; } }

    public int Pending
    {
        get
        {
            int total = 0;

            for(int i = 0; i < this.Upgrades.Length; i++) {
                if(!this.Upgrades[i].Acquired) {
                    total++;
                }
            }


            return total; 
        }
    }

    public bool Available { get { return this.Pending > 0; } }


    public void RegisterValues(params IUpgradableValue[] values)
    {
        if(values.Length > 0) {
            foreach(var value in values) RegisterValue(value);
        } 
    }

    public void RegisterValue(IUpgradableValue value)
    {
        // The set ignores a value already registered, so registering twice does not resync it.
        if(!this.values.Contains(value)) {
            this.values.Add(value);
            this.UpdateValue(value);
        }
    }

    HashSet<IUpgradableValue> values = new HashSet<IUpgradableValue>();

    void OnValidate () {
        if(this.Upgrades.Length != prevUpgradesCount) {
            for(int i = 0; i < this.Upgrades.Length; i++) {
                this.Upgrades[i].OnAcquireChanged = UpgradeActivationChanged;
            }
        }

        var levels = new HashSet<int>();
        var remove = new HashSet<UpgradeInfo>();

        for(int i = 0; i < this.Upgrades.Length; i++) {           
            var upgrade = this.Upgrades[i];
            // A level already taken by an earlier entry, or above Length, marks the entry for
            // renumbering. Example with three entries at levels 0, 0, 5: the second and third are
            // moved to the free levels 1 and 2.
            if(levels.Contains(upgrade.Level) || upgrade.Level > this.Upgrades.Length) {
                remove.Add(upgrade);
                continue;
            }
            levels.Add(upgrade.Level);
        }

        foreach(var upgrade in remove) {
            for(int i = 0; i < this.Upgrades.Length; i++) {
                if(!levels.Contains(i)) {
                    upgrade.Level = i;
                    levels.Add(i);
                    break;
                }
            }
        }

        // Registered values are resynced after the repair so they match the corrected levels.
        if(this.values.Count > 0) {
            foreach(var value in this.values) {
                this.UpdateValue(value);
            }
        }

    }

    void UpdateValue(IUpgradableValue value)
    {
        foreach(var upgrade in this.Upgrades) {
            if(upgrade.Acquired) value.ActivateLevel(upgrade.Level);
            else if(value != null) value.DeactivateLevel(upgrade.Level);
            else Debug.Log(this.gameObject.name);
        }
    }

    /// <summary>
    /// Expects a CollectiblePart on the same GameObject and refreshes it on every change, whether
    /// the level was gained or lost.
    /// </summary>
    void UpgradeActivationChanged(int level, bool active)
    {
        foreach(var value in this.values) {
            if(active) value.ActivateLevel(level);
            else value.DeactivateLevel(level);
        }
        
        CollectiblePart part = this.GetComponent<CollectiblePart>();

        part.SetCollected();
        part.UpdatePart();  
    }

    int prevUpgradesCount;
}
