/*
 * A collectible body part with an empty upgrade value list.
 */
using UnityEngine;


class HalloweenBody_Controller : CollectiblePart
{
	protected override IUpgradableValue[] UpgradeValues {
		get {
			return new IUpgradableValue[] { 
			};
		}
	}

}
