/*
 * Turns the player's horizontal speed into stored energy while the part is equipped, and turns the
 * stored fraction into a damage bonus, sphere visuals and a HUD fill bar. Each frame, UpdatePart
 * measures displacement since the previous frame and maps that speed through the speedToEnergy
 * curve. It then integrates and clamps the energy, rescales and tints the spheres, and adjusts
 * player.damageBoost by the change in bonus. PartIsCollectible and PartIsCollected stash and
 * restore the energy, and withdraw the bonus while the part is detached. InitializeWidgets must
 * run before DrawGUI, which sizes the bar from the same accumulatedEnergy.
 */
using UnityEngine;

public class KineticAccumulator_Controller : CollectiblePart {

    [UnityEngine.SerializeField, EnumFlagsAttribute]
    public CharacterState.StateType attackStates;
    public Texture2D KineticAccumulatorBg;
    public Texture2D KineticAccumulatorBar;

    [UnityEngine.SerializeField]
    private UpgradeFloat maxAccumulatedEneregy;

    [UnityEngine.SerializeField]
    private UpgradeInt damageBoostAtMaxEnergy;

    [UnityEngine.SerializeField]
    private UpgradeFloat energyLossRate;

    /// <summary>
    /// Maps speed in units per second to energy per second. The default line runs from -1 at speed
    /// 0 to +1 at speed 1, so standing still drains energy and speed 0.5 is neutral.
    /// </summary>
    [UnityEngine.SerializeField]
    private AnimationCurve speedToEnergy = AnimationCurve.Linear(0.0f,-1.0f,1.0f,1.0f);

    /// <summary>
    /// Player position at the end of the last update, used to measure this frame's displacement.
    /// </summary>
    Vector3 prevPlayerPos = Vector3.zero;

    private float accumulatedEnergy;


    public GameObject[] spheres;
    public Color firstSphereColor, secondSphereColor;
    public float sphereSizeMod = 1.0f;
    public float sphereWobbleRatio = 2.0f;
    public float sphereWobbleSize = 0.2f;

    /// <summary>
    /// Overwritten at the start of every update, and captured in PartIsCollectible as the value to
    /// restore on collection.
    /// </summary>
    float previousAccumulatedEnergy;

    /// <summary>
    /// Bonus currently added to player.damageBoost. Each frame applies only the difference from it,
    /// and PartIsCollectible takes back exactly this amount.
    /// </summary>
    int damageBoostGiven;
    bool hasGivenDamageBoost = false;

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] { maxAccumulatedEneregy, energyLossRate, damageBoostAtMaxEnergy };
        }
    }

    public override void PartIsCollectible()
    {
        // Stashes the energy and empties the meter while the part is detachable, and removes any
        // bonus still on the player.
        previousAccumulatedEnergy = accumulatedEnergy;
        accumulatedEnergy = 0.0f;
        if (hasGivenDamageBoost)
        {
            hasGivenDamageBoost = false;
            Level_Controller.player.damageBoost -= damageBoostGiven;
        }

    }

    public override void PartIsCollected()
    {
        base.PartIsCollected();
        // Resets the reference position so the first frame after collecting does not count the
        // distance moved while detached as speed.
        prevPlayerPos = Level_Controller.player.transform.position;
        accumulatedEnergy = previousAccumulatedEnergy;
    }

    public override void UpdatePart() {
        base.UpdatePart();

        // Frames with zero deltaTime are skipped, since the speed calculation divides by it.
        if (!isCollectible && Time.deltaTime > 0.0f)
        {
            Player_CharacterController player = Level_Controller.player;
            previousAccumulatedEnergy = accumulatedEnergy;
            CharacterState.StateType currentState = player.currentState.stateType;

            Vector3 playerDispacement = player.transform.position - prevPlayerPos;
            // Only horizontal movement counts, so jumping or falling straight down adds no speed.
            playerDispacement.y = 0.0f;

            float speed = playerDispacement.magnitude;
            float speedModulus = speed / Time.deltaTime;


            float energy = 0.0f;
            if (currentState == CharacterState.StateType.WALK ||
                currentState == CharacterState.StateType.RUN ||
                currentState == CharacterState.StateType.RUNNING_JUMP)
            {
                // Movement states use their full measured speed.
                energy = speedToEnergy.Evaluate(speedModulus);
            }
            else if (FlagsHelper.IsSet(attackStates, currentState))
            {
                // States flagged in attackStates count at half speed; with the default curve an
                // attack must reach speed 1 just to stop draining.
                energy = speedToEnergy.Evaluate(speedModulus * 0.5f);
            }
            else
            {
                // Every other state is treated as standing still, which drains energy with the
                // default curve.
                energy = speedToEnergy.Evaluate(0.0f);
            }

            if (energy < 0.0f)
            {
                // Only drain is scaled by energyLossRate; with a rate of 0.5 the default idle
                // drain of -1 becomes -0.5 per second.
                energy *= (float)energyLossRate;
            }

            accumulatedEnergy += energy * Time.deltaTime;
            // The meter is held between empty and the upgraded maximum.
            accumulatedEnergy = Mathf.Clamp(accumulatedEnergy, 0.0f, (float)maxAccumulatedEneregy);

            prevPlayerPos = Level_Controller.player.transform.position;

            // Fraction of the meter filled, from 0 to 1, which drives sphere scale, colour and
            // damage bonus.
            float sphereSize = accumulatedEnergy / (float)maxAccumulatedEneregy;

            // The wobble is computed from the frame's deltaTime, not from elapsed time, so it
            // changes with frame length.
            float wobble = Mathf.Sin(Mathf.PI / 2.0f * Time.deltaTime * player.speedFactor / sphereWobbleRatio) * sphereWobbleSize;

            // Scale runs from 0.1 when empty to 0.1 + 0.1 * sphereSizeMod when full, plus the
            // wobble.
            float total = 0.1f + 0.1f * sphereSize * sphereSizeMod + wobble;
            Color currentColor = Color.Lerp(firstSphereColor, secondSphereColor, sphereSize);


            for (int i = 0; i < spheres.Length; ++i)
            {
                GameObject go = spheres[i];
                go.transform.localScale = new Vector3(total, total, total);
                // Uses material, so each renderer gets its own material instance tinted with the
                // current colour.
                go.GetComponent<MeshRenderer>().material.SetColor("_TintColor", currentColor);
            }

            // Above 90 percent the bonus counts as full, so a nearly full meter grants the whole
            // damageBoostAtMaxEnergy.
            if (sphereSize > 0.9f)
            {
                sphereSize = 1.0f;
            }

            // Truncated toward zero: with a maximum of 5, a fraction of 0.5 gives 2, and 0.95
            // gives 5.
            int damageBoost = (int)((float)damageBoostAtMaxEnergy * sphereSize);

            // The bonus is applied as a delta to player.damageBoost, leaving other sources intact.
            // For example, moving from a given bonus of 2 to a new 4 adds 2, and dropping to 0
            // removes all of it.
            if (!hasGivenDamageBoost)
            {
                if (damageBoost > 0)
                {
                    hasGivenDamageBoost = true;
                    damageBoostGiven = damageBoost;
                    player.damageBoost += damageBoostGiven;
                }
            }
            else
            {
                if (damageBoost == 0)
                {
                    hasGivenDamageBoost = false;
                    player.damageBoost -= damageBoostGiven;
                    damageBoostGiven = 0;
                }
                else if (damageBoost != damageBoostGiven)
                {
                    player.damageBoost += damageBoost - damageBoostGiven;
                    damageBoostGiven = damageBoost;
                }
            }

        }
    }


    public override void InitializeWidgets()
    {
        // Five sprites are created on the HUD panel, fully transparent until DrawGUI sets their
        // alpha; DrawGUI uses index 0 as the background and index 4 as the filled bar.
        widgets = new UIWidget[5];

        UISprite uiSprite;
        uiSprite = NGUITools.AddWidget<UISprite>(
            //This will get the panel object from the Gui manager
           Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject
            );
        widgets[0] = uiSprite;
        widgets[0].color = new Color(1.0f, 1.0f, 1.0f, 0); ;
        widgets[0].depth = 0;
        uiSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;

        uiSprite = NGUITools.AddWidget<UISprite>(
               //This will get the panel object from the Gui manager
              Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject
               );
        widgets[1] = uiSprite;
        widgets[1].color = new Color(1.0f, 1.0f, 1.0f, 0); ;
        widgets[1].depth = 0;
        uiSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;


        uiSprite = NGUITools.AddWidget<UISprite>(
               //This will get the panel object from the Gui manager
              Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject
               );
        widgets[2] = uiSprite;
        widgets[2].color = new Color(1.0f, 1.0f, 1.0f, 0); ;
        widgets[2].depth = 0;
        uiSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;

        uiSprite = NGUITools.AddWidget<UISprite>(
               //This will get the panel object from the Gui manager
              Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject
               );
        widgets[3] = uiSprite;
        widgets[3].color = new Color(1.0f, 1.0f, 1.0f, 0); ;
        widgets[3].depth = 0;
        uiSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;

        uiSprite = NGUITools.AddWidget<UISprite>(
             //This will get the panel object from the Gui manager
            Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject
             );
        widgets[4] = uiSprite;
        widgets[4].color = new Color(1.0f, 1.0f, 1.0f, 0); ;
        widgets[4].depth = -1;
        uiSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;

    }

    public override void DrawGUI(Rect rect, float time)
    {
        if (widgets == null || widgets.Length == 0)
        {
            return;
        }

        // Converts the rect to screen-centred coordinates, with y offset by the rect's height, and
        // fades the sprite using the alpha passed in as time.
        widgets[0].SetRect(-Screen.width / 2 + rect.x, -Screen.height / 2 + rect.y + rect.height, rect.width, rect.height);
        widgets[0].width = (int)rect.width;
        widgets[0].height = (int)rect.height;
        Color tmpColor = Color.white;
        tmpColor.a = time;
        widgets[0].color = tmpColor;

        UISprite barSprite = (UISprite)widgets[0];
        barSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        barSprite.spriteName = KineticAccumulatorBg.name;

        widgets[4].SetRect(-Screen.width / 2 + rect.x, -Screen.height / 2 + rect.y + rect.height, rect.width, rect.height);
        widgets[4].width = (int)rect.width;
        widgets[4].height = (int)rect.height;

        barSprite = (UISprite)widgets[4];
        barSprite.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        barSprite.spriteName = KineticAccumulatorBar.name;
        // Horizontal fill type, so fillAmount controls how much of the bar is shown.
        barSprite.type = UISprite.Type.Filled;
        barSprite.fillDirection = UISprite.FillDirection.Horizontal;



        // This simplifies to 0.025 + 0.95 * fraction, so the bar shows 0.025 when empty, 0.5 at
        // half and 0.975 when full.
        barSprite.fillAmount = 1.0f - 0.95f * (1.0f - (accumulatedEnergy / (float)maxAccumulatedEneregy)) - 0.025f;
        barSprite.color = tmpColor;

        this.DrawLevelIndicator(rect, 0.0f, rect.height / 3.0f);

    }

}
