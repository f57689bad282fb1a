/*
 * A collectible legs part with an empty upgrade value list.
 */
using UnityEngine;


class HalloweenLegs_Controller : CollectiblePart
{
	protected override IUpgradableValue[] UpgradeValues {
		get {
			return new IUpgradableValue[] { 
			};
		}
	}

}
