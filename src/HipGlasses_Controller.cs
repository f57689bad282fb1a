/*
 * Head part that swaps the camera correction texture while worn and blocks camera flashes,
 * restoring both when it becomes collectible again.
 */
using UnityEngine;

public class HipGlasses_Controller : HeadPart
{
		public GameObject head;
	
		public Texture2D corrector;
		public UpgradeBool upgradeNull;

		protected override IUpgradableValue[] UpgradeValues {
				get {
						int l = base.UpgradeValues.Length;
						IUpgradableValue[] up = base.UpgradeValues;			
						// One extra slot: upgradeNull goes first, then the inherited values, so 3
						// base values give 4.
						IUpgradableValue[] upgradeVals = new IUpgradableValue[l + 1];			
						upgradeVals [0] = upgradeNull;
						up.CopyTo (upgradeVals, 1);
						return upgradeVals;
				}
		}

		public override void PartIsCollected ()
		{		
				CameraController.SetTempCorrection (corrector);
				CameraController._instance.canBeFlashed = false;
				base.PartIsCollected ();
		}

		public override void PartIsCollectible ()
		{
				CameraController.SetOriginalCorrection ();
				CameraController._instance.canBeFlashed = true;
				base.PartIsCollectible ();
		}	
}
