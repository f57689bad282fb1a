/*
 * Manages the laser weapon's single charge, which shot prefab is selected and the HUD. LaunchShot
 * spawns the selected prefab and copies the upgraded values into it. UseBullet spends the charge,
 * and UpdatePart recharges it after rechargeTime while the HUD icon blinks. Reload swaps between
 * the plasma and electric shots.
 */
using UnityEngine;

public class Laser_Controller : CollectibleWeapon {

	public GameObject electricShot;
	public GameObject plasmaShot;
	public GameObject selectedShot;

	public UpgradeInt shotDamage;
	public UpgradeFloat shotSpeed;
	public UpgradeFloat rechargeTime;
	public UpgradeFloat shotLength;

	public float shotDuration = 0.5f;
	private bool canShoot = true;

	public float energyTimer;
	public float reloadBlinkTime = 0.5f;
	public Texture2D plasmaHUD;
	public Texture2D electricHUD;
	public Texture2D plasmaHUD_Recharging;
	public Texture2D electricHUD_Recharging;
	
	private float reloadBlinkTimer;
	private bool isBlinking;
	
	public Renderer screen;

	protected override IUpgradableValue[] UpgradeValues {
		get {	
			return new IUpgradableValue[]{shotDamage, shotSpeed, rechargeTime, shotLength};
		}
	}

	public void LaunchShot(Vector3 direction,Vector3 up,Vector3 position){
		GameObject laser = (GameObject)Instantiate(selectedShot,position,Quaternion.LookRotation(direction,up));
		laser.GetComponent<Laser_Shot>().directionVector = direction;
		// The upgrade values are copied into the shot at spawn, so later upgrades do not change
		// shots already in flight.
		laser.GetComponent<Laser_Shot>().dm = shotDamage;
		laser.GetComponent<Laser_Shot>().horizontalSpeed = shotSpeed;
		laser.GetComponent<Laser_Shot>().duration = shotLength;
	}

	public override void PartIsCollected ()
	{
		
	}
	
	public bool CheckBullets(){
		return canShoot;
	}

	public void UseBullet(){
		canShoot = false;
	}

	public void Reload(){
		// Any selection other than plasma, including an unset one, switches to plasma.
		if(selectedShot == plasmaShot){
			selectedShot = electricShot;
		}else{
			selectedShot = plasmaShot;
		}
	}

	public override void UpdatePart ()
	{
		base.UpdatePart ();
		// The blink timer uses unscaled frame time, but the recharge timer is scaled by the
		// player's speed factor.
		if(!canShoot && !isCollectible){
			reloadBlinkTimer += Time.deltaTime;
			if(reloadBlinkTimer > reloadBlinkTime){
				reloadBlinkTimer = 0;
				isBlinking = !isBlinking;
			}
			energyTimer += Time.deltaTime * Level_Controller.player.speedFactor;
			if(energyTimer > rechargeTime){
				canShoot = true;
				energyTimer = 0;
				isBlinking = false;
			}
		}else{
			// While the charge is full or the weapon is uncollected, the recharge timer stays at
			// zero, so every recharge starts from scratch.
			energyTimer = 0;
		}

		if(!isCollectible){
			if(Level_Controller.player.current_Weapon == this){
				if(!screen.enabled)
					screen.enabled = true;
			}else{
				if(screen.enabled)
					screen.enabled = false;
			}

			Texture2D specificHUD;
			// The HUD icon follows the selected shot type, and the recharging variant shows on
			// alternate blink phases.
			if(selectedShot == plasmaShot){
				if(isBlinking){
					specificHUD = plasmaHUD_Recharging;
				}else{
					specificHUD = plasmaHUD;
				}
			}else{
				if(isBlinking){
					specificHUD = electricHUD_Recharging;
				}else{
					specificHUD = electricHUD;
				}
			}
			
			switch(weaponType){
				case Player_CharacterController.Weapon_Places.LEFT:
					GUI_HUD.Instance.SetLeftWeaponHUD(specificHUD);
					break;
				case Player_CharacterController.Weapon_Places.NORMAL:
					GUI_HUD.Instance.SetCenterWeaponHUD(specificHUD);
					break;
				case Player_CharacterController.Weapon_Places.RIGHT:
					GUI_HUD.Instance.SetRightWeaponHUD(specificHUD);
					break;
			}
		}else{
			if(!screen.enabled)
				screen.enabled = true;
		}
	}
}
