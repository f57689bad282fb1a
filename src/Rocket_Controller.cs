/*
 * On awake, copies its upgrade values into static fields that any code can read without a
 * reference to this instance. It keeps a static fuel level capped at Max_Rocket_Fuel. Collecting
 * the part fills the fuel to the cap, UpdatePart refills it at the replenishing rate while the
 * player walks on the ground, and DrawGUI shows the fuel as a partly filled HUD sprite.
 */
using UnityEngine;

public class Rocket_Controller : CollectiblePart {
    /// <summary>
    /// Shared by every instance; it is both the cap on Rocket_Fuel and the divisor for the HUD
    /// fill.
    /// </summary>
    public static float Max_Rocket_Fuel = 50;
    public static UpgradeFloat Rocket_ReplenishingRate;
    public UpgradeFloat replenishingRate;
    public static UpgradeFloat runFuelConsumption;
    public UpgradeFloat consumptionRun;
    public static UpgradeFloat jumpFuelConsumption;
    public UpgradeFloat consumptionJump;
    public static UpgradeFloat flyFuelConsumption;
    public UpgradeFloat consumptionFly;
    public static UpgradeFloat runTurnRate;
    public UpgradeFloat turnRateRun;
    public static UpgradeFloat flyTurnRate;
    public UpgradeFloat turnRateFly;
    public static UpgradeFloat jumpSpeed;
    public UpgradeFloat speedJump;
    public static UpgradeFloat runSpeed;
    public UpgradeFloat speedRun;
    public static UpgradeFloat flySpeed;
    public UpgradeFloat speedFly;

    /// <summary>
    /// Static, so every Rocket_Controller shares one fuel level.
    /// </summary>
    public static float Rocket_Fuel;
    public Texture2D RocketHUDTexture;
    protected override IUpgradableValue[] UpgradeValues 
    { get 
        { 
            return new IUpgradableValue[] {replenishingRate, consumptionRun, consumptionJump, consumptionFly, turnRateRun, turnRateFly, speedJump, speedRun, speedFly}; 
        }
    }
    /// <summary>
    /// The statics are assigned from this instance's values, so the last instance to awake sets
    /// them for all readers.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake ();
        Rocket_ReplenishingRate = replenishingRate;
        runFuelConsumption = consumptionRun;
        jumpFuelConsumption = consumptionJump;
        flyFuelConsumption = consumptionFly;
        runTurnRate = turnRateRun;
        flyTurnRate = turnRateFly;
        runSpeed = speedRun;
        jumpSpeed = speedJump;
        flySpeed = speedFly;
    }
    /// <summary>
    /// Overrides the base with no action, so the fuel is left as it was.
    /// </summary>
    public override void PartIsCollectible ()
    {
    }

    public override void PartIsCollected()
    {
        Rocket_Fuel = Max_Rocket_Fuel;
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if(!isCollectible && Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK
            && Level_Controller.player.currentState.CheckGround())
        {
            // Refills only while the part is collected and the player is walking and grounded. For
            // example, a rate of 10 over a 0.1 s frame adds 1 fuel, and the clamp below stops it
            // at Max_Rocket_Fuel.
            Rocket_Fuel += (float)Rocket_ReplenishingRate * Time.deltaTime;
            if(Rocket_Fuel > Max_Rocket_Fuel)
            {
                Rocket_Fuel = Max_Rocket_Fuel;
            }
        }

    }
    public override void DrawGUI(Rect rect, float time)
    {
        if(!isCollectible)
        {
            widgets[0].SetRect(-Screen.width/2+rect.x, -Screen.height/2+rect.y+rect.height, rect.width, rect.height);
            widgets[0].width = (int)rect.width;
            widgets[0].height = (int)rect.height;
            UnityEngine.Color c = Color.white;
            c.a = time;
            widgets[0].color = c;
            UISprite s = (UISprite)widgets[0];
            s.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
            s.spriteName = RocketHUDTexture.name;
            s.type = UISprite.Type.Filled;
            s.fillDirection = UISprite.FillDirection.Horizontal ;
            
            // Gives a fill of 0.375 at empty and 1 at full. For example, 25 of 50 fuel gives 0.375
            // + 0.625 × 0.5 = 0.6875.
            s.fillAmount = 1-0.625f+0.625f*(Rocket_Fuel/Max_Rocket_Fuel);
            DrawLevelIndicator(rect, 0, rect.height/3);
        }
    }
}
