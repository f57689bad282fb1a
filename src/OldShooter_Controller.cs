/*
 * Holds the shooter weapon's upgradable stats, its bullet count and its HUD elements. The shoot
 * states read pellet count, spread and damage from it and call UseBullet after a shot. The reload
 * state calls Reload, and the air shot asks CheckBullets whether it can fire. UpdatePart fills the
 * magazine on its first run and, once the part is collected, creates the lock-on sprites.
 * UpdateDrawPart builds a lock timer while the ground shot state has a target, draws the rotating
 * lock indicator over that target, and sends a bullet-count image to the HUD slot matching
 * weaponType.
 */
using UnityEngine;
using System.Linq;

public class OldShooter_Controller : CollectibleWeapon 
{
    public UpgradeFloat standingShotDuration = new UpgradeFloat(0.4f, new float[3]{-0.25f, -0.125f, -0.125f});
    public UpgradeFloat targetingSpeed = new UpgradeFloat(2.5f, new float[3]{1, 1, 1});
    public UpgradeInt shotDamage = new UpgradeInt(1, new int[3]{0, 0, 2});
    public UpgradeInt maxBullets = new UpgradeInt(6, UpgradeInt.Operation.Add);
    public UpgradeInt numberOfPellets = new UpgradeInt(1, UpgradeInt.Operation.Add);
    public UpgradeFloat spread = new UpgradeFloat(0);
	public UpgradeDamage 				attackType 				= 	new UpgradeDamage(CombatSystem.Damage_Type.PHYSICAL, new CombatSystem.Damage_Type[3]);

    /// <summary>
    /// Builds a new array on every read. It places the durations owned by the air shot and reload
    /// states ahead of this controller's own values.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues 
    { 
        get 
        {
            if(airShotState == null)
            {
                Debug.LogError("AirShotState null!");
            }
            if(reloadState == null)
            {
                Debug.LogError("ReloadState null!");
            }

            return new IUpgradableValue[]
            {
                airShotState.duration,
                reloadState.duration,
				standingShotDuration,
                targetingSpeed,
                shotDamage,
                maxBullets,
                numberOfPellets,
                spread,
				attackType,
            }; 
        } 
    } 
	
	public OldShooter_Shoot_State shotState;
	public OldShooter_AirShoot_State airShotState;
	public OldShooter_Reload_State reloadState;
	
	/// <summary>
	/// Seconds of lock built up, clamped between 0 and targetLockTime. It drives the indicator's
	/// opacity and whether the indicator is shown at all.
	/// </summary>
	private float targetLockTimer;
	private Vector3 currentPointerScreenPoint;
	
	public bool showsIndicator = true;
	
	public Texture2D emptyWeapon;
	public Texture2D reloadWeapon;
	public Texture2D oneBullet;
	public Texture2D twoBullet;
	public Texture2D threeBullet;
	public Texture2D fourBullet;
	public Texture2D fiveBullet;
	public Texture2D sixBullet;
	private float reloadTimer;
	public float reloadTime = 1f;
	private bool useReloadImage;
	
	public Texture2D centerTexture;
	public Texture2D arrowTexture;
	private UISprite centerSprite;
	private UISprite arrowSprite;
	
	public float targetLockTime = 0.6f;
	public float targetLockInterpolation = 0.3f;
	
	private float lockSize = 0.1f;
	
	
	public float arrowRotationSpeed = -100;
	
	
	/// <summary>
	/// The value -1 marks a magazine that has never been filled; the first UpdatePart replaces it
	/// with maxBullets.
	/// </summary>
	private int numberBullets = -1;
	public override void PartIsCollected ()
	{
		base.PartIsCollected ();
		// The sprites are created only while centerSprite is null, so repeated calls add nothing.
		// Both start fully transparent until DrawIndicator raises their alpha.
		if(centerSprite == null)
		{
			centerSprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
			centerSprite.name = "OldShooter_Center";
			centerSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
			centerSprite.spriteName = centerTexture.name;
			
			arrowSprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
			arrowSprite.name = "OldShooter_Arrows";
			arrowSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
			arrowSprite.spriteName = arrowTexture.name;
			
			centerSprite.alpha = 0;
			arrowSprite.alpha = 0;
		}
	}
	
	public override void PartIsCollectible ()
	{
		base.PartIsCollectible ();
		// Takes both lock-on sprites off the HUD panel when the part becomes collectible again.
		Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(centerSprite);
		Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(arrowSprite);
		
	}
    public void UseBullet()
    {
        // The count clamps at zero. Reaching zero restarts the blink timer with the reload image
        // showing first. For example, firing the last bullet leaves 0, and the HUD starts blinking
        // the reload image.
        numberBullets--;
        if (numberBullets <= 0)
        {
            numberBullets = 0;
			reloadTimer = 0;
			useReloadImage = true;
        }
    }

    public bool CheckBullets()
    {
        if (numberBullets == 0)
        {
            return false;
        }
        return true;
    }

    public void Reload()
    {
        // Refills to the current upgraded value of maxBullets.
        numberBullets = maxBullets;
    }
	

	
	public override void UpdateDrawPart ()
	{
		DrawIndicator();
					
		// The pointer glides toward the target's screen position at five times frame time. With no
		// target it stays where it was, so the indicator fades out in place.
		if(shotState && targetLockTimer > 0 && shotState.target)
		{
			currentPointerScreenPoint = Vector3.Lerp(currentPointerScreenPoint, 
				CameraController.WorldToScreenPoint(shotState.targetPos), 
				Time.deltaTime*5);
		}

		// The lock builds only while the player is in shotState with a target. With targetLockTime
		// 0.6, it is full after 0.6 s and drains back to 0 over 0.6 s once either condition fails.
		if(shotState && shotState.target && CharacterState.player.currentState == shotState)
		{
			targetLockTimer += Time.deltaTime;
			targetLockTimer = Mathf.Min(targetLockTime, targetLockTimer);
		}
		else
		{
			targetLockTimer -= Time.deltaTime;
			targetLockTimer = Mathf.Max(0, targetLockTimer);
		}
		
		
	}
	
    public override void UpdatePart()
    {
		base.UpdatePart();
        if (numberBullets < 0)
        {
            numberBullets = maxBullets;
        }
		// PartIsCollected runs on every update while the part is collected; its null check limits
		// sprite creation to once.
		if(!isCollectible)
		{
			PartIsCollected ();
		}
    }
	
	 
	
	private void DrawIndicator()
	{
		 if(!isCollectible)
		{
			if(showsIndicator)
			{
				if(targetLockTimer > 0)
				{
					// sizeFactor runs from 0 to 1 with the lock, and both alphas are 0.75 of it,
					// so a full lock shows at 75 percent opacity.
					float sizeFactor = targetLockTimer/targetLockTime;
						// The indicator is a square lockSize of the screen height, for example 108
						// pixels on a 1080-pixel-high screen.
						float size = Screen.height*lockSize;
					
					// Screen points measure y from the bottom, so y is flipped here to build a
					// rect anchored at its top-left corner.
					Rect screenSpace = new Rect(
						currentPointerScreenPoint.x - size/2, 
						Screen.height-(currentPointerScreenPoint.y + size/2), 
						size, 
						size);
					// Converts that rect to offsets from the screen centre, with x to the right
					// and y upward, using the rect's bottom edge for y. Both sprites receive the
					// same values.
					arrowSprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(screenSpace.x)-Screen.width/2), Mathf.FloorToInt(Screen.height/2-Mathf.FloorToInt(screenSpace.y)-Mathf.FloorToInt(screenSpace.height)), Mathf.FloorToInt(screenSpace.width), Mathf.FloorToInt(screenSpace.height));
					arrowSprite.width = (int)size;
					arrowSprite.height = (int)size;
					// The angle accumulates arrowRotationSpeed degrees per second on top of the
					// current z rotation.
					arrowSprite.transform.localEulerAngles = new Vector3(0,0,arrowSprite.transform.localEulerAngles.z+Time.deltaTime*arrowRotationSpeed);
					arrowSprite.alpha = sizeFactor*0.75f;
					
					centerSprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(screenSpace.x)-Screen.width/2), Mathf.FloorToInt(Screen.height/2-Mathf.FloorToInt(screenSpace.y)-Mathf.FloorToInt(screenSpace.height)), Mathf.FloorToInt(screenSpace.width), Mathf.FloorToInt(screenSpace.height));
					centerSprite.width = (int)size;
					centerSprite.height = (int)size;
					centerSprite.transform.localEulerAngles = new Vector3(0,0,0);
					centerSprite.alpha = sizeFactor*0.75f;
				}
				else
				{
					arrowSprite.alpha = 0;
					centerSprite.alpha = 0;
				}
			}
			else
			{
				arrowSprite.alpha = 0;
				centerSprite.alpha = 0;
			}
			

			Texture2D element  = null;
			//Draw Hud stuff
			switch(numberBullets)
			{
				// With an empty magazine, the HUD switches between reloadWeapon and emptyWeapon
				// every reloadTime seconds. Counts outside 0 to 6 leave element null.
				case 0:
					reloadTimer += Time.deltaTime;
					

					if(reloadTimer > reloadTime)
					{
						useReloadImage = !useReloadImage;
						reloadTimer = 0;
					}
					
					if(useReloadImage)
					{
						element = reloadWeapon;
					}
					else
					{
						element = emptyWeapon;
					}
					break;
				case 1:
					element = oneBullet;
					break;
				case 2:
					element = twoBullet;
					break;
				case 3:
					element = threeBullet;
					break;
				case 4:
					element = fourBullet;
					break;
				case 5:
					element = fiveBullet;
					break;
				case 6:
					element = sixBullet;
					break;
			}
			
			
			
			// The chosen image goes to the HUD slot matching weaponType; any other weaponType sets
			// nothing.
			switch(weaponType)
			{
				case Player_CharacterController.Weapon_Places.LEFT:
					GUI_HUD.Instance.SetLeftWeaponHUD(element);
				break;
				case Player_CharacterController.Weapon_Places.NORMAL:
					GUI_HUD.Instance.SetCenterWeaponHUD(element);
				break;
				case Player_CharacterController.Weapon_Places.RIGHT:
					GUI_HUD.Instance.SetRightWeaponHUD(element);
				break;
				
				default:break;
			}
		}
	}
}
