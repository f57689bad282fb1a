/*
 * Adds an upgradable slow duration to the old shooter controller, read by the freeze gun shot
 * states when they attach slow modifiers to enemies.
 */
using UnityEngine;

public class FreezeGun_Controller : OldShooter_Controller
{
		public UpgradeFloat slowdownDuration;
	
		protected override IUpgradableValue[] UpgradeValues {
				get {
						if (airShotState == null)
								Debug.LogError ("AirShotState null!");
						if (reloadState == null)
								Debug.LogError ("ReloadState null!");
						// slowdownDuration sits last, after the inherited shooter values.
						return new IUpgradableValue[] { 
								airShotState.duration, 
								reloadState.duration, 
								standingShotDuration, 
								targetingSpeed, 
								shotDamage,												 
								maxBullets, 
								numberOfPellets, 
								spread,
								attackType,
								slowdownDuration
								};
				}
		}		
}
