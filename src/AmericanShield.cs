/*
 * Keeps the shield's upgradable values, which are block strength, move speed and the lock flag,
 * and the parry flag that the shield states and blocker read. Each update also decides whether the
 * weapon can be equipped.
 */
using UnityEngine;

public class AmericanShield : LaunchableWeaponController {

	public LockingCamera_CameraState cameraState;

	public UpgradeBool inlock = new UpgradeBool(false,new bool[]{false,true});


	public bool isParrying;

	public UpgradeFloat moveSpeed;

	public UpgradeStrength strengthToBlock;

	public bool wasShieldUp;

	public AmericanShieldBlockState state;

	protected override IUpgradableValue[] UpgradeValues {
		get {	
			return new IUpgradableValue[]{strengthToBlock,moveSpeed,inlock};
		}
	}
	
	public override void PartIsCollected ()
	{
		base.PartIsCollected ();
		cameraState.doLock = inlock;
	}

	public float GetMoveSpeed(){
		return moveSpeed;
	}

	public virtual void DoBlock(){
	}

	public override void UpdatePart ()
	{
		base.UpdatePart ();
		// The launch timer only runs while the shield is owned but not held, scaled by the
		// player's speed factor.
		if(!isCollectible && Level_Controller.player.current_Weapon != this){
			launchtimer += Time.deltaTime * Level_Controller.player.speedFactor;
		}
		if(launchtimer>=launchdelay && numberLaunched < maxNumberLaunched)
		{
			canBeEquipped = true;
		}else{
			canBeEquipped = false;	
		}
	}
}
