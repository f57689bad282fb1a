/*
 * Head part adding a light distance upgrade and extra maximum health, tracking the bonus it
 * applied so it can be removed when the part becomes collectible.
 */
using UnityEngine;

public class PumpkinHead_Controller : HeadPart
{
	[SerializeField]
	UpgradeFloat lightDistance = new UpgradeFloat (1f, 0.2f, 0.25f, 0.5f);
	[SerializeField]
	UpgradeInt extraLife = new UpgradeInt (2, 2, 2, 2);
	int prevExtraLife;

	protected override IUpgradableValue[] UpgradeValues {
		get {
			int l = base.UpgradeValues.Length;
			IUpgradableValue[] up = base.UpgradeValues;			
			IUpgradableValue[] upgradeVals = new IUpgradableValue[l + 2];			
			upgradeVals [0] = lightDistance;
			upgradeVals [1] = extraLife;
			up.CopyTo (upgradeVals, 2);
			return upgradeVals;
		}
	}

	public override void PartIsCollectible ()
	{
		Level_Controller.player.ModifyMaxHealth (-prevExtraLife);
		prevExtraLife = 0;
		
		base.PartIsCollectible ();
	}

	public override void PartIsCollected ()
	{
		// Removing the previous bonus first keeps repeat calls from stacking: with 2 applied and
		// extraLife 2, health goes down 2 then up 2.
		Level_Controller.player.ModifyMaxHealth (-prevExtraLife);
		
		prevExtraLife = extraLife;
		Level_Controller.player.ModifyMaxHealth (prevExtraLife);		
		
		base.PartIsCollected ();
	}

	protected override void DestroyWidgets ()
	{
		base.DestroyWidgets ();
	}
}
