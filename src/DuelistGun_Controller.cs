/*
 * Collectible duelist gun that tracks bullets, a time-limited ready window and a target-lock
 * indicator on the HUD. Upgrades raise the bullet count. UseBullet spends a bullet and closes the
 * ready window, Reload opens a new window, and CheckBullets needs both a spare bullet and an open
 * window. Each UpdatePart ramps the lock timer while the shot state aims at a target, expires the
 * ready window, picks a HUD texture from the remaining bullets and blink state, and draws two NGUI
 * sprites over the target's screen point.
 */
using UnityEngine;

public class DuelistGun_Controller : CollectibleWeapon {

    public DuelistGun_Shoot_State shotState;
    public bool showsIndicator = true;
    /// <summary>
    /// Rises toward targetLockTime while aiming and falls back to 0 otherwise; its ratio to
    /// targetLockTime sets the indicator's opacity.
    /// </summary>
    private float targetLockTimer = 0f;
    public float targetLockTime = .6f;
    public float targetLockInterpolation = .5f;
    /// <summary>
    /// Side length of the indicator as a fraction of screen height, so .1 of 1080 gives 108 pixels.
    /// </summary>
    private float lockSize = .1f;
    public float arrowRotationSpeed = -100;
    public Texture2D centerTexture;
    public Texture2D arrowTexture;
    private UISprite centerSprite;
    private UISprite arrowSprite;

    /// <summary>
    /// Last screen point of the shot target, kept while the indicator fades out.
    /// </summary>
    private Vector3 currentPointerScreenPoint;

    public Texture2D emptyWeapon;
    public Texture2D unreadyWeapon;
    public Texture2D oneBullet;
    public Texture2D twoBullet;
    public Texture2D threeBullet;
    public float reloadTime = 1f;
    private float reloadTimer = 0f;
    /// <summary>
    /// Toggles every reloadTime seconds while the gun is not ready, which makes the unready texture
    /// blink.
    /// </summary>
    private bool useReloadImage = true;

    public UpgradeInt boughtBullets = new UpgradeInt (0, new int[] {1, 1, 1});
    public float readyTime = 3f;
    private bool readyToShoot;
    private int usedBullets = 0;
    /// <summary>
    /// Time spent in the ready window, scaled by the player's speedFactor; once it passes readyTime
    /// the window closes.
    /// </summary>
    private float readyTimer;

    public int base_Cost = 500;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[]{
			                                this.boughtBullets,
			                                };
        }
    }

    public override void PartIsCollected()
    {
        // Collecting starts with the gun not ready, so Reload must run before CheckBullets can
        // pass.
        readyToShoot = false;
        readyTimer = 0f;
        UpgradeInfo[] upgrades = upgradeManager.Upgrades;

        foreach (UpgradeInfo upgrade in upgrades)
        {
            // Cost rises with the bullets bought, for example 500 + 500 * 2 = 1500 after two;
            // every upgrade entry gets the same cost.
            upgrade.Cost = this.base_Cost + this.base_Cost * boughtBullets;
        }
        // The edited array is assigned back to the manager.
        upgradeManager.Upgrades = upgrades;

        // Sprites are made when missing: on the first collection and after PartIsCollectible
        // destroyed them. They start invisible.
        if (centerSprite == null)
        {
            centerSprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
            centerSprite.name = "DuelistGun_Center";
            centerSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
            centerSprite.spriteName = centerTexture.name;
            arrowSprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
            arrowSprite.name = "DuelistGun_Arrows";
            arrowSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
            arrowSprite.spriteName = arrowTexture.name;
            centerSprite.alpha = 0f;
            arrowSprite.alpha = 0f;
        }
        
    }

    public override void PartIsCollectible()
    {
        base.PartIsCollectible();
        // The widgets are removed and destroyed and the sprite fields cleared, so the null check
        // recreates them on the next collection.
        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(centerSprite);
        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(arrowSprite);
        if (centerSprite != null) Object.Destroy(centerSprite.gameObject);
        if (arrowSprite != null) Object.Destroy(arrowSprite.gameObject);
        centerSprite = null;
        arrowSprite = null;
    }

    public void UseBullet()
    {
        // usedBullets has no cap here; CheckBullets blocks further shots once it reaches
        // boughtBullets.
        usedBullets++;
        readyToShoot = false;
        useReloadImage = true;
        readyTimer = 0f;
    }

    public bool CheckBullets()
    {
        // Both conditions must hold: with 3 bought, 2 used and ready it passes; with 3 used it
        // fails even when ready.
        return usedBullets < boughtBullets && readyToShoot;
    }

    public void Reload()
    {
        readyToShoot = true;
        useReloadImage = false;
        readyTimer = 0f;
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        // The lock grows only while the shot state is active, has a target and has not yet fired.
        if (shotState && shotState.target && CharacterState.player.currentState == shotState && !shotState.hasShot)
        {
            targetLockTimer += Time.deltaTime;
            targetLockTimer = Mathf.Min(targetLockTime, targetLockTimer);
        }
        else
        {
            targetLockTimer -= Time.deltaTime;
            targetLockTimer = Mathf.Max(0, targetLockTimer);
        }

        // The pointer updates only while the lock is visible and a target exists.
        if (shotState && targetLockTimer > 0f && shotState.target)
        {
            currentPointerScreenPoint = CameraController.WorldToScreenPoint(shotState.targetPos);
        }

        if (!isCollectible)
        {
            if (readyToShoot)
            {
                // Scaling by speedFactor means slowed time stretches the ready window.
                readyTimer += Time.deltaTime * Level_Controller.player.speedFactor;
                if (readyTimer > readyTime)
                {
                    readyTimer = 0f;
                    readyToShoot = false;
                    useReloadImage = true;
                }
            }

            Texture2D hudTexture = null;

            // The remaining bullets choose the texture; 0, a negative count or any count above 3
            // shows emptyWeapon.
            switch (((int)boughtBullets) - usedBullets)
            {
                case 1:
                    hudTexture = oneBullet;
                    break;
                case 2:
                    hudTexture = twoBullet;
                    break;
                case 3:
                    hudTexture = threeBullet;
                    break;
				default :
                    hudTexture = emptyWeapon;
                    break;
            }

            // While the gun is not ready the texture blinks: every reloadTime seconds the unready
            // image toggles over the bullet image.
            if (!readyToShoot)
            {
                reloadTimer += Time.deltaTime;
                if (reloadTimer > reloadTime)
                {
                    useReloadImage = !useReloadImage;
                    reloadTimer = 0f;
                }
                if (useReloadImage)
                {
                    hudTexture = unreadyWeapon;
                }
            }

            DrawIndicator();

            // The texture goes to the HUD slot that matches this weapon's place.
            switch (weaponType)
            {
                case Player_CharacterController.Weapon_Places.LEFT:
                    GUI_HUD.Instance.SetLeftWeaponHUD(hudTexture);
                    break;
                case Player_CharacterController.Weapon_Places.NORMAL:
                    GUI_HUD.Instance.SetCenterWeaponHUD(hudTexture);
                    break;
                case Player_CharacterController.Weapon_Places.RIGHT:
                    GUI_HUD.Instance.SetRightWeaponHUD(hudTexture);
                    break;
            }
        }
    }

    private void DrawIndicator()
    {
        // Checked again here because the sprites exist only while the gun is collected.
        if (!isCollectible)
        {
            if (showsIndicator)
            {
                if (targetLockTimer > 0f)
                {
                    // Opacity follows lock progress: half of targetLockTime gives .5 * .75 = .375
                    // alpha.
                    float lerp = targetLockTimer / targetLockTime;
                    float width = Screen.height * lockSize;
                    // Screen points start at the bottom, so y is flipped to a top-based rect
                    // centred on the pointer.
                    Rect bar = new Rect(currentPointerScreenPoint.x - width / 2, Screen.height - (currentPointerScreenPoint.y + width / 2), width, width);

                    // Converts the rect to coordinates centred on the middle of the screen, with y
                    // pointing up.
                    arrowSprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(bar.x) - Screen.width/2), Mathf.FloorToInt(Screen.height/2 - Mathf.FloorToInt(bar.y) - Mathf.FloorToInt(bar.height)), Mathf.FloorToInt(bar.width), Mathf.FloorToInt(bar.height));
                    arrowSprite.width = (int)width;
                    arrowSprite.height = (int)width;
                    // The arrows turn by arrowRotationSpeed degrees per second, added to their
                    // current angle.
                    arrowSprite.transform.localEulerAngles = new Vector3(0, 0, arrowSprite.transform.localEulerAngles.z + Time.deltaTime * arrowRotationSpeed);
                    arrowSprite.alpha = lerp * .75f;
                    
                    centerSprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(bar.x) - Screen.width / 2), Mathf.FloorToInt(Screen.height / 2 - Mathf.FloorToInt(bar.y) - Mathf.FloorToInt(bar.height)), Mathf.FloorToInt(bar.width), Mathf.FloorToInt(bar.height));
                    centerSprite.width = (int)width;
                    centerSprite.height = (int)width;
                    // The centre sprite stays unrotated.
                    centerSprite.transform.localEulerAngles = new Vector3(0, 0, 0);
                    centerSprite.alpha = lerp * .75f;
                }
                else
                {
                    arrowSprite.alpha = 0f;
                    centerSprite.alpha = 0f;
                }
            }
            else
            {
                arrowSprite.alpha = 0f;
                centerSprite.alpha = 0f;
            }
        }
    }

}
