/*
 * Head part that feeds four minimap upgrade flags (bosses, rooms, pickups, secrets) into shared
 * minimap sinks while collected. Collecting adds each flag as a source and keeps the returned
 * disposers. Making the part collectible again, or destroying its widgets, disposes and clears
 * them. The destroy path also marks every upgrade as not acquired and re-enables the sphere
 * collider.
 */
using System;
using UnityEngine;

public class ExplorerHat_Controller : HeadPart
{
    [SerializeField] UpgradeBool showBossesInMinimap = new UpgradeBool(true);
    [SerializeField] UpgradeBool showExtendedMinimap = new UpgradeBool(false, true);
    [SerializeField] UpgradeBool showPickupsInMinimap = new UpgradeBool(false, false, true);
    [SerializeField] UpgradeBool showSecretsInMinimap = new UpgradeBool(false, false, false, true);

    System.Collections.Generic.HashSet<IDisposable> sinksDisposers = new System.Collections.Generic.HashSet<IDisposable>();

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            IUpgradableValue[] baseValues = base.UpgradeValues;
            // The hat's own four values take indices 0 to 3, ahead of the base head values, which
            // shift up by four.
            IUpgradableValue[] values = new IUpgradableValue[baseValues.Length + 4];
            values[0] = showBossesInMinimap;
            values[1] = showExtendedMinimap;
            values[2] = showPickupsInMinimap;
            values[3] = showSecretsInMinimap;
            baseValues.CopyTo(values, 4);
            return values;
        }
    }

    public override void PartIsCollectible()
    {
        base.PartIsCollectible();

        foreach (var sinkdisposer in sinksDisposers)
        {
            sinkdisposer.Dispose();
        }
        sinksDisposers.Clear();
    }

    public override void PartIsCollected()
    {
        base.PartIsCollected();

        // Guard so collecting again without an intervening release does not add the sources twice.
        if (sinksDisposers.Count == 0)
        {
            sinksDisposers.Add(MinimapSinks.ShowBossesSink.AddSource(showBossesInMinimap));
            sinksDisposers.Add(MinimapSinks.ShowRoomsSink.AddSource(showExtendedMinimap));
            sinksDisposers.Add(MinimapSinks.ShowPickupsSink.AddSource(showPickupsInMinimap));
            sinksDisposers.Add(MinimapSinks.ShowSecretsSink.AddSource(showSecretsInMinimap));
        }
    }

    protected override void DestroyWidgets()
    {
        base.DestroyWidgets();

        // Every upgrade is marked not acquired before the sources are disposed.
        for (int i = 0; i < upgradeManager.Upgrades.Length; i++)
        {
            upgradeManager.Upgrades[i].Acquired = false;
        }

        foreach (var sinkdisposer in sinksDisposers)
        {
            sinkdisposer.Dispose();
        }
        sinksDisposers.Clear();

        GetComponent<SphereCollider>().enabled = true;
    }
}
