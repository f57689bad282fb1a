/*
 * Draws an NGUI overlay for one enemy on the shared HUD panel: a behind-wall indicator, a health
 * frame over a horizontally filled bar, and three resistance icons. The widgets are built when the
 * component is enabled and removed when it is disabled or destroyed, and panelExists makes each
 * step run at most once per cycle. Each frame, Update projects the enemy to the screen, sizes the
 * widgets from the screen width and orders them by distance. It also fades them using the lens
 * controller's range and upgrades.
 */
using UnityEngine;
using static CombatSystem;

public class ClockworkLens_EnemyInfoPanel : MonoBehaviour
{
    public ClockWorkLens_Controller controller;
    public LayerMask sceneryLayer;
    public Enemy_CharacterController enemy;
    public Texture2D behindWallTexture;
    private UISprite behindWallSprite;
    /// <summary>
    /// Seconds accumulated toward full opacity of the behind-wall indicator, kept between 0 and
    /// timeToFade.
    /// </summary>
    private float behindWallTime = 0f;

    [SerializeField] private Texture2D physicalIcon;
    [SerializeField] private Texture2D electricityIcon;
    [SerializeField] private Texture2D plasmaIcon;
    private UISprite fireResistSprite;
    private UISprite electResistSprite;
    private UISprite physResistSprite;
    [SerializeField] private Color resistIconColor = Color.green;
    [SerializeField] private Color weakIconColor = Color.red;

    public Texture2D healthMainTexture;
    public Texture2D healthBgTexture;
    private UISprite healthBGSprite;
    private UISprite healthFrameSprite;

    /// <summary>
    /// Seconds taken to fade from hidden to fully shown. It must be above zero because both alphas
    /// divide by it.
    /// </summary>
    public float timeToFade = 1f;
    /// <summary>
    /// Divisor of the screen width that gives the health bar's width in pixels: 1920 / 128 = 15.
    /// </summary>
    public float maxHealthSizeToScreen = 128;
    public float maxIndicatorSizeToScreen = 8;

    /// <summary>
    /// Same as behindWallTime, but for the health bar and resistance icons.
    /// </summary>
    private float seenTime = 0f;

    private bool panelExists = false;

    /// <summary>
    /// The last weak or resistant state recorded for each damage type.
    /// HasChangedElementalResistance compares against these to decide when to recolour an icon.
    /// </summary>
    private bool wasPhysicalWeak = false;
    private bool wasPhysicalResistant = false;
    private bool wasElectricityWeak = false;
    private bool wasElectricityResistant = false;
    private bool wasPlasmaWeak = false;
    private bool wasPlasmaResistant = false;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        // Alphas start at 0 so nothing shows before Update fades the widgets in.
        CreatePanel(enemy.name);

        fireResistSprite.alpha = 0f;
        electResistSprite.alpha = 0f;
        physResistSprite.alpha = 0f;
        healthBGSprite.alpha = 0f;
        healthFrameSprite.alpha = 0f;
        behindWallSprite.alpha = 0f;
        fireResistSprite.depth = 0;
        electResistSprite.depth = 0;
        physResistSprite.depth = 0;
        healthBGSprite.depth = 0;
        healthFrameSprite.depth = 0;
        behindWallSprite.depth = 0;
    }

    void OnDisable()
    {
        DestroyPanel();
    }

    void OnDestroy()
    {
        DestroyPanel();
    }

    void CreatePanel(string name)
    {
        // A second call before DestroyPanel does nothing, so the enemy gets only one set of
        // widgets.
        if (panelExists)
            return;

        panelExists = true;

        // Each widget is parented to the HUD panel's object and registered with the panel. Its
        // sprite is looked up in the HUD atlas by the texture's name, so the atlas needs a sprite
        // with that same name.
        behindWallSprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.AddWidget(behindWallSprite);
        behindWallSprite.name = name + "_behindWallIndicator";
        behindWallSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        behindWallSprite.spriteName = behindWallTexture.name;

        healthFrameSprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.AddWidget(healthFrameSprite);
        healthFrameSprite.name = name + "_healthFrame";
        healthFrameSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        healthFrameSprite.spriteName = healthMainTexture.name;

        healthBGSprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.AddWidget(healthBGSprite);
        healthBGSprite.name = name + "_healthBG";
        healthBGSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        healthBGSprite.spriteName = healthBgTexture.name;

        physResistSprite = CreateElementalSprite(Damage_Type.PHYSICAL, physicalIcon);
        fireResistSprite = CreateElementalSprite(Damage_Type.PLASMA, plasmaIcon);
        electResistSprite = CreateElementalSprite(Damage_Type.ELECTRICITY, electricityIcon);
    }

    /// <summary>
    /// Tints the icon with the resist colour if the enemy resists the type, or else with the weak
    /// colour if it is weak. Otherwise the default colour stays, and UpdateElementalSprite keeps
    /// the icon at alpha 0.
    /// </summary>
    UISprite CreateElementalSprite(Damage_Type type, Texture2D icon)
    {
        var sprite = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.AddWidget(sprite);
        sprite.name = enemy.name + "_" + type + "Indicator";
        sprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        sprite.spriteName = icon.name;
        if (enemy.IsResistantTo(type))
        {
            sprite.color = resistIconColor;
        }
        else if (enemy.IsWeakTo(type))
        {
            sprite.color = weakIconColor;
        }
        return sprite;
    }

    void DestroyPanel()
    {
        // Returns early when no widgets exist, so OnDisable followed by OnDestroy removes them
        // only once.
        if (!panelExists)
            return;

        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(behindWallSprite);
        Destroy(behindWallSprite.gameObject);

        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(healthFrameSprite);
        Destroy(healthFrameSprite.gameObject);

        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(healthBGSprite);
        Destroy(healthBGSprite.gameObject);

        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(fireResistSprite);
        Destroy(fireResistSprite.gameObject);

        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(electResistSprite);
        Destroy(electResistSprite.gameObject);

        Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.RemoveWidget(physResistSprite);
        Destroy(physResistSprite.gameObject);


        panelExists = false;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 vectorToPlayer = enemy.transform.position - controller.transform.position;
        float distanceToPlayer = vectorToPlayer.magnitude;
        // The enemy's distance to the lens as a fraction of its range, clamped to 0..1.
        var distancePercentage = Mathf.Clamp01(distanceToPlayer/controller.distanceToHeal);

        // Nearer enemies get a higher depth, so their widgets draw over those of farther ones: 5
        // units away with a range of 10 gives -40, and at or beyond the range gives -80.
        var depth = (int) (-distancePercentage*80f);

        behindWallSprite.depth = depth;
        healthFrameSprite.depth = depth;
        // One below the frame, so the frame draws on top of the health fill.
        healthBGSprite.depth = depth - 1;
        healthBGSprite.type = UISprite.Type.Filled;
        healthBGSprite.fillDirection = UISprite.FillDirection.Horizontal;

        fireResistSprite.depth = depth;
        electResistSprite.depth = depth;
        physResistSprite.depth = depth;

        // Casts toward the camera from a point offset along the enemy's gravityVector by its
        // capsule's centre height, half height and half radius. The ray stops 0.5 short of the
        // camera, and a hit on the scenery layer means something blocks the view.
        var hit = Physics.Raycast(enemy.transform.position + enemy.gravityVector * (enemy.CapCollider.center.y + enemy.CapCollider.height/2f + enemy.CapCollider.radius/2f),
            CameraController.GameCamera.transform.position - enemy.transform.position,
            (CameraController.GameCamera.transform.position - enemy.transform.position).magnitude - 0.5f, sceneryLayer);
        
        // The indicator fades in only while the upgrade allows it and the enemy is blocked, on
        // camera, within range and not dying, with the lens collected.
        if (controller.seeEnemiesBehindWalls && hit != false && enemy.isInCamera() && distanceToPlayer < controller.distanceToHeal && !controller.isCollectible && enemy.currentState.type != EnemyState.StateType.DEATH)
        {
            behindWallTime = Mathf.Min(timeToFade, behindWallTime + Time.deltaTime);
        }
        else
        {
            behindWallTime = Mathf.Max(0f, behindWallTime - Time.deltaTime);
        }
        var behindWallAlpha = behindWallTime/timeToFade;

        var screenPosBehindWall = CameraController.WorldToScreenPoint(enemy.transform.position + enemy.gravityVector * (enemy.CapCollider.center.y + enemy.CapCollider.height/2f));
        var screenSizeBehindWall = Screen.width/maxHealthSizeToScreen;
        // Screen points count y up from the bottom, so y is flipped to count from the top, and x
        // is shifted to centre a square of screenSizeBehindWall pixels.
        var rectBehindWall = new Rect((screenPosBehindWall.x) - screenSizeBehindWall/2f,
                                      (Screen.height - screenPosBehindWall.y),
                                      screenSizeBehindWall, screenSizeBehindWall);

        // SetRect takes the bottom-left corner in coordinates centred on the screen with y up. On
        // a 1920x1080 screen, a 15-pixel square at screen point (960, 540) gets (-8, -15), so the
        // projected point sits at its top edge.
        behindWallSprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(rectBehindWall.x) - Screen.width / 2),
                                  Mathf.FloorToInt(Screen.height / 2 - Mathf.FloorToInt(rectBehindWall.y) - Mathf.FloorToInt(rectBehindWall.height)),
                                  Mathf.FloorToInt(rectBehindWall.width), Mathf.FloorToInt(rectBehindWall.height));
        behindWallSprite.width = Mathf.FloorToInt(rectBehindWall.width);
        behindWallSprite.height = Mathf.FloorToInt(rectBehindWall.height);
        behindWallSprite.alpha = behindWallAlpha * Game_Controller.globalHUDAlpha;


        // The bar and icons use the opposite test: the enemy must be in clear view, on camera,
        // within range and alive, with the lens collected.
        if (hit == false && enemy.isInCamera() && distanceToPlayer < controller.distanceToHeal && !controller.isCollectible && enemy.currentState.type != EnemyState.StateType.DEATH)
        {
            seenTime = Mathf.Min(timeToFade, seenTime + Time.deltaTime);
        }
        else
        {
            seenTime = Mathf.Max(0f, seenTime - Time.deltaTime);
        }
        var alpha = seenTime/timeToFade;

        var healthPercentage = (float) enemy.currentHealth/(float) enemy.maxHealth;

        // Anchors on the head when the enemy has one, otherwise on the upper body, offset by half
        // the gravityVector.
        var posTransform = (enemy.position_head != null) ? enemy.position_head : enemy.position_upperBody;
        var screenPos = CameraController.WorldToScreenPoint(posTransform.position + enemy.gravityVector / 2f);
        var screenSize = Screen.width / maxHealthSizeToScreen;

        // The bar is a quarter as tall as it is wide: 15 pixels wide gives 3.75 tall.
        var healthBarHeight = screenSize/4f;

        var rect = new Rect(screenPos.x - screenSize / 2,
                                     Screen.height - screenPos.y,
                                     screenSize, healthBarHeight);

        healthFrameSprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(rect.x) - Screen.width/2),
                    Mathf.FloorToInt(Screen.height/2 - Mathf.FloorToInt(rect.y) - Mathf.FloorToInt(rect.height)),
                    Mathf.FloorToInt(rect.width), Mathf.FloorToInt(rect.height));
        healthFrameSprite.width = Mathf.FloorToInt(rect.width);
        healthFrameSprite.height = Mathf.FloorToInt(rect.height);
        healthFrameSprite.alpha = alpha * Game_Controller.globalHUDAlpha;

        healthBGSprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(rect.x) - Screen.width / 2),
                                  Mathf.FloorToInt(Screen.height / 2 - Mathf.FloorToInt(rect.y) - Mathf.FloorToInt(rect.height)),
                                  Mathf.FloorToInt(rect.width), Mathf.FloorToInt(rect.height));
        healthBGSprite.width = Mathf.FloorToInt(rect.width);
        healthBGSprite.height = Mathf.FloorToInt(rect.height);
        healthBGSprite.alpha = alpha * Game_Controller.globalHUDAlpha;
        // The background is a horizontal fill, so the ratio of current to max health sets how much
        // shows: 30 of 120 fills a quarter.
        healthBGSprite.fillAmount = healthPercentage;

        // When showResistances is off, the icons are not updated and keep the zero alpha set in
        // OnEnable.
        if (controller.showResistances)
        {
            // The icons sit in a row to the right of the bar. Each is a square as tall as the bar,
            // with gaps of an eighth of that height, so a 3.75-pixel bar gives 3.75-pixel icons
            // about 0.47 apart.
            var elementalPadding = healthBarHeight/8f;
            var elementalSize = healthBarHeight;
            var physRect = new Rect(rect.x + screenSize + elementalPadding, 
                rect.y, elementalSize, elementalSize);
            var elecRect = new Rect(rect.x + screenSize + elementalSize + elementalPadding*2f,
                rect.y, elementalSize, elementalSize);
            var plasmRect = new Rect(rect.x + screenSize + elementalSize*2 + elementalPadding*3f,
                rect.y, elementalSize, elementalSize);

            UpdateElementalSprite(physResistSprite, Damage_Type.PHYSICAL, physRect, alpha);
            UpdateElementalSprite(electResistSprite, Damage_Type.ELECTRICITY, elecRect, alpha);
            UpdateElementalSprite(fireResistSprite, Damage_Type.PLASMA, plasmRect, alpha);
        }
    }

    void UpdateElementalSprite(UISprite sprite, Damage_Type type, Rect rect, float alpha)
    {
        // Only types the enemy resists or is weak to are drawn, and the rest get alpha 0.
        if(enemy.IsResistantTo(type) || enemy.IsWeakTo(type))
        {
            sprite.SetRect(Mathf.FloorToInt(Mathf.FloorToInt(rect.x) - Screen.width / 2),
                                  Mathf.FloorToInt(Screen.height / 2 - Mathf.FloorToInt(rect.y) - Mathf.FloorToInt(rect.height)),
                                  Mathf.FloorToInt(rect.width), Mathf.FloorToInt(rect.height));
            sprite.width = (int)rect.height;
            sprite.height = (int)rect.height;

            // The colour is rewritten only when the recorded flags report a change. It is then
            // taken from the enemy's current state, with resistance checked first.
            if (HasChangedElementalResistance(type))
            {
                if (enemy.IsResistantTo(type))
                {
                    sprite.color = resistIconColor;
                }
                else if (enemy.IsWeakTo(type))
                {
                    sprite.color = weakIconColor;
                }
            }

            sprite.alpha = alpha * Game_Controller.globalHUDAlpha;
        }
        else
        {
            sprite.alpha = 0;
        }
    }

    private bool HasChangedElementalResistance(Damage_Type type)
    {
        bool wasWeak = WasWeakToElement(type);
        bool wasResistant = WasResistantToElement(type);

        // The flags are not copied from the enemy: on a mismatch, a stored weak becomes resistant
        // and anything else becomes weak. For an enemy resistant from the start with both flags
        // false, the first call records weak and returns true, the second records resistant and
        // returns true, and later calls return false.
        if ((wasWeak && enemy.IsWeakTo(type)) || (wasResistant && enemy.IsResistantTo(type)))
        {   // no change
            return false;
        }

        if (wasWeak)
        {
            SetResistantToElement(type);
        }
        else {
            SetWeakToElement(type);
        }

        return true;
    }

    /// <summary>
    /// DIRECT has no recorded flags and reads as neither weak nor resistant. Any other unlisted
    /// type throws ArgumentOutOfRangeException, here and in both setters.
    /// </summary>
    private bool WasWeakToElement(Damage_Type type)
    {
        switch (type)
        {
            case Damage_Type.PHYSICAL:
                return wasPhysicalWeak;
            case Damage_Type.PLASMA:
                return wasPlasmaWeak;
            case Damage_Type.ELECTRICITY:
                return wasElectricityWeak;
            case Damage_Type.DIRECT:
                return false;
            default:
                throw new System.ArgumentOutOfRangeException("type", "Unknown damage type '" + type + "'");
        }
    }

    private bool WasResistantToElement(Damage_Type type)
    {
        switch (type)
        {
            case Damage_Type.PHYSICAL:
                return wasPhysicalResistant;
            case Damage_Type.PLASMA:
                return wasPlasmaResistant;
            case Damage_Type.ELECTRICITY:
                return wasElectricityResistant;
            case Damage_Type.DIRECT:
                return false;
            default:
                throw new System.ArgumentOutOfRangeException("type", "Unknown damage type '" + type + "'");
        }
    }

    /// <summary>
    /// Records the type as weak and clears its resistant flag, and DIRECT is ignored.
    /// </summary>
    private void SetWeakToElement(Damage_Type type)
    {
        switch (type)
        {
            case Damage_Type.PHYSICAL:
                wasPhysicalResistant = false;
                wasPhysicalWeak = true;
                break;
            case Damage_Type.PLASMA:
                wasPlasmaResistant = false;
                wasPlasmaWeak = true;
                break;
            case Damage_Type.ELECTRICITY:
                wasElectricityResistant = false;
                wasElectricityWeak = true;
                break;
            case Damage_Type.DIRECT:
                break;
            default:
                throw new System.ArgumentOutOfRangeException("type", "Unknown damage type '" + type + "'");
        }
    }

    private void SetResistantToElement(Damage_Type type)
    {
        switch (type)
        {
            case Damage_Type.PHYSICAL:
                wasPhysicalResistant = true;
                wasPhysicalWeak = false;
                break;
            case Damage_Type.PLASMA:
                wasPlasmaResistant = true;
                wasPlasmaWeak = false;
                break;
            case Damage_Type.ELECTRICITY:
                wasElectricityResistant = true;
                wasElectricityWeak = false;
                break;
            case Damage_Type.DIRECT:
                break;
            default:
                throw new System.ArgumentOutOfRangeException("type", "Unknown damage type '" + type + "'");
        }
    }
}
