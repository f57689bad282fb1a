using UnityEngine;

/// <summary>
/// Collectible part with defensive power, on hit collides with it, removing defence points.
/// </summary>
public class TanookiBracers_Controller : CollectiblePart
{
    /// <summary>
    /// GameObject that creates a sphere around the character - displays defence state.
    /// </summary>
    public TanookiSphere tanookiSphere;

    /// <summary>
    /// Size of the sphere around character.
    /// </summary>
    [SerializeField]
    float sphereSize;
    public float SphereSize
    {
        get { return sphereSize; }
    }

    /// <summary>
    /// Energy that needs to be gathered to max out defence stats.
    /// </summary>
    public UpgradeFloat energyForMaxDefence;

    /// <summary>
    /// Current amount of energy that has been gathered.
    /// </summary>
    float energyStored;

    /// <summary>
    /// Max amount of defence, applied when energy stored is at max.
    /// </summary>
    public UpgradeInt maxDefence;

    /// <summary>
    /// Energy is taken away with time * defenceLossRate
    /// </summary>
    public UpgradeFloat defenceLossRate;

    /// <summary>
    /// Whether defensive points have been given to the player.
    /// </summary>
    bool hasGivenBoost;

    /// <summary>
    /// Amount of boost that was given to the player 
    /// </summary>
    int boostGiven;

    void Start()
    {
        tanookiSphere.SetSphereSize(0, sphereSize);
    }

    /// <summary>
    /// When the part goes back to being collectible, the stored energy is kept in prevTimer and any
    /// resistance boost is taken off, so the boost is never counted twice.
    /// </summary>
    public override void PartIsCollectible()
    {
        prevTimer = energyStored;
        energyStored = 0;


        tanookiSphere.SetSphereSize(0, sphereSize);
        if (hasGivenBoost)
        {
            Level_Controller.player.ModifyResistances(-boostGiven, -boostGiven, -boostGiven);
            hasGivenBoost = false;
            boostGiven = 0;
        }
    }

    private float prevTimer;

    private Vector3 prevPlayerPos = Vector3.zero;

    /// <summary>
    /// PartIsCollected restores the saved energy. It also resets prevPlayerPos so the first speed
    /// sample does not span a teleport.
    /// </summary>
    public override void PartIsCollected()
    {
        prevPlayerPos = Level_Controller.player.transform.position;
        energyStored = prevTimer;
        hasGivenBoost = false;
        boostGiven = 0;
    }

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[]
			{
                energyForMaxDefence, maxDefence, defenceLossRate
            };
        }
    }

    /// <summary>
    /// The default curve maps speed 0 to +1 (gain) and speed 1 or more to -1 (loss), with the value
    /// clamped beyond the last key. Any speed of one unit per second or more therefore drains
    /// energy.
    /// </summary>
    [SerializeField]
    AnimationCurve speedToEnergy = AnimationCurve.Linear(0, 1, 1, -1);

    public override void UpdatePart()
    {
        //call to CollectiblePart.UpdatePart()
        base.UpdatePart();

        if (!isCollectible)
        {
            //update energy directly without UI
            var player = Level_Controller.player;

            var vecPos = player.transform.position - prevPlayerPos;
            float speed = vecPos.magnitude;

            // speedVal is the distance moved per second since the last frame.
            float speedVal = speed / Time.deltaTime;

            // Evade, hit stun, knock-down and block wipe the energy.
            if (player.currentState.stateType == CharacterState.StateType.EVADE ||
                player.currentState.stateType == CharacterState.StateType.HIT_STUN ||
                player.currentState.stateType == CharacterState.StateType.KNOCKED_DOWN ||
                player.currentState.stateType == CharacterState.StateType.BLOCK)
            {
                //no defence during evade, hit stun, block, knocked down
                energyStored = 0;
            }
            else if (
                player.currentState.stateType == CharacterState.StateType.FALL ||
                player.currentState.stateType == CharacterState.StateType.FALL_RECOVERY ||
                player.currentState.stateType == CharacterState.StateType.JUMP ||
                player.currentState.stateType == CharacterState.StateType.DOUBLE_JUMP ||
                player.currentState.stateType == CharacterState.StateType.RUNNING_JUMP ||
                player.currentState.stateType == CharacterState.StateType.RUN)
            {
                // In the listed movement states, speedVal is forced to 100 so the curve gives a
                // fixed value instead of depending on the measured speed.
                speedVal = 100f; //go straight to defence building mode
            }

            UpdateEnergy(speedToEnergy.Evaluate(speedVal));

            prevPlayerPos = Level_Controller.player.transform.position;

            tanookiSphere.SetSphereSize(energyStored / (float)(UpgradeValue<float>)energyForMaxDefence, sphereSize);


        }

    }

    /// <summary>
    /// Updates energy value - gathers and removes with time based on player state.
    /// </summary>
    /// <param name="energy">gathered energy direction (+/-)</param>
    void UpdateEnergy(float energy)
    {
        float rate;

        // Loss is scaled by defenceLossRate, while gain is applied as it is.
        if (energy < 0)
            rate = energy * defenceLossRate;
        else
            rate = energy;

        energyStored += Time.deltaTime * rate;
        // Energy is kept between 0 and energyForMaxDefence.
        if (energyStored > energyForMaxDefence)
            energyStored = energyForMaxDefence;
        else if (energyStored < 0)
            energyStored = 0;

        float ratio = energyStored / energyForMaxDefence;
        // Anything above 90% counts as full defence. For example, 0.92 with a maxDefence of 10
        // gives 10 rather than 9.
        float ratioConverted = ratio > .9f ? 1 : ratio;

        // The amount is truncated, so a ratio of 0.45 with a maxDefence of 10 gives 4.
        int amount = (int)((int)maxDefence * ratioConverted);

        // The resistances always carry exactly boostGiven. Any change is applied as a difference,
        // so the boost cannot stack.
        if (!hasGivenBoost)
        {
            if (amount > 0)
            {
                hasGivenBoost = true;
                boostGiven = amount;
                Level_Controller.player.ModifyResistances(boostGiven, boostGiven, boostGiven);
                tanookiSphere.PlayParticles();
            }
        }
        else
        {
            if (amount == 0)
            {
                hasGivenBoost = false;
                Level_Controller.player.ModifyResistances(-boostGiven, -boostGiven, -boostGiven);
                boostGiven = 0;
                tanookiSphere.StopParticles();

            }
            else if (amount != boostGiven)
            {
                //take away then give new amount
                int tmp = amount - boostGiven;
                boostGiven = amount;
                Level_Controller.player.ModifyResistances(tmp, tmp, tmp);
            }
        }

        tanookiSphere.SetSphereSize(ratio, sphereSize);
    }


    /// <summary>
    /// Five HUD sprites are created and start transparent. Widget 4 is drawn beneath the others at
    /// depth -1 and is used as the fill bar. Widgets 1 to 3 are created but not drawn in DrawGUI.
    /// </summary>
    public override void InitializeWidgets()
    {
        widgets = new UIWidget[5];
        UISprite w1 = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        widgets[0] = w1;
        widgets[0].color = new Color(1f, 1f, 1f, 0f);
        widgets[0].depth = 0;
        w1.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        w1 = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        widgets[1] = w1;
        widgets[1].color = new Color(1f, 1f, 1f, 0f);
        widgets[1].depth = 0;
        w1.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        w1 = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        widgets[2] = w1;
        widgets[2].color = new Color(1f, 1f, 1f, 0f);
        widgets[2].depth = 0;
        w1.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        w1 = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        widgets[3] = w1;
        widgets[3].color = new Color(1f, 1f, 1f, 0f);
        widgets[3].depth = 0;
        w1.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        w1 = NGUITools.AddWidget<UISprite>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
        widgets[4] = w1;
        widgets[4].color = new Color(1f, 1f, 1f, 0f);
        widgets[4].depth = -1;
        w1.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
    }

    /// <summary>
    /// Tanooki Bracers texture  frame
    /// </summary>
    public Texture2D tanookiBracersHUDBg;

    /// <summary>
    /// Tanooki Bracers texture for energy bar
    /// </summary>
    public Texture2D tanookiBracersBar;

    /// <summary>
    /// Updates and draws Tanooki Bracers GUI.
    /// </summary>
    /// <param name="rect">rect position where gui is drawn</param>
    /// <param name="time">Time how long messag is displayed (linked to alpha color)</param>
    public override void DrawGUI(Rect rect, float time)
    {
        if (widgets == null || widgets.Length == 0)
            return;
        // NGUI positions are measured from the screen centre, so the rect is shifted by half the
        // screen size.
        widgets[0].SetRect(-Screen.width / 2 + rect.x, -Screen.height / 2 + rect.y + rect.height, rect.width, rect.height);
        widgets[0].width = (int)rect.width;
        widgets[0].height = (int)rect.height;
        Color tmp = Color.white;
        tmp.a = time;
        widgets[0].color = tmp;
        UISprite w = (UISprite)widgets[0];
        w.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        w.spriteName = tanookiBracersHUDBg.name;


        widgets[4].SetRect(-Screen.width / 2 + rect.x, -Screen.height / 2 + rect.y + rect.height, rect.width, rect.height);
        widgets[4].width = (int)rect.width;
        widgets[4].height = (int)rect.height;
        w = (UISprite)widgets[4];
        w.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
        w.spriteName = tanookiBracersBar.name;
        w.type = UISprite.Type.Filled;
        w.fillDirection = UISprite.FillDirection.Horizontal;
        // The fill is squeezed into the range 0.025 to 0.975 of the bar. Half energy gives 1 -
        // 0.95 × 0.5 - 0.025 = 0.5.
        w.fillAmount = 1 - 0.95f * (1 - energyStored / (float)(UpgradeValue<float>)energyForMaxDefence) - .025f;
        w.color = tmp;

        DrawLevelIndicator(rect, 0, rect.height / 3);
    }



}
