using System;
using GameFlow.Icon;
using UnityEngine;

/// <summary>
/// Upgrade levels that the player's progress grants to the part this object is parented to:
/// each level whose unlock condition holds is acquired on that part's UpgradeManager.
/// </summary>
public class UnlockUpgrades : MonoBehaviour
{
    [Serializable]
    public class UnlockUpgrade
    {
        public UnlockCondition condition;
        public int level;
    }

    [SerializeField]
    private UnlockUpgrade[] upgrades = new UnlockUpgrade[0];

    /// <summary>
    /// Only grants: a level whose condition fails keeps whatever state it had. Acquiring a level
    /// notifies the part as a purchase does, which can call this again; levels already acquired
    /// are not notified twice, so that ends.
    /// </summary>
    public void ApplyUpgrades()
    {
        CollectiblePart part = GetComponentInParent<CollectiblePart>();
        if (part == null || part.upgradeManager == null)
        {
            return;
        }

        foreach (UnlockUpgrade upgrade in upgrades)
        {
            if (!upgrade.condition.Evaluate())
            {
                continue;
            }
            foreach (UpgradeInfo info in part.upgradeManager.Upgrades)
            {
                if (info.Level == upgrade.level)
                {
                    info.Acquired = true;
                }
            }
        }
    }
}
