/*
 * A head part that charges a cooldown timer while the player walks on the ground. It exposes
 * whether the wave attack may fire, the strength that attack hits with, and the blast radius. The
 * wave attack state reads CanAttack, GetStrength and radious, and zeroes cooldownTimer when it
 * starts. DrawGUI shows the charge as a partly filled HUD sprite.
 */
using UnityEngine;

public class PoliceHead : HeadPart {
    public UpgradeFloat radious;
    public UpgradeBool knockdownMediums;
    /// <summary>
    /// Returns HARD when the knockdownMediums upgrade is on and MEDIUM otherwise.
    /// </summary>
    public CombatSystem.Hit_Strength GetStrength()
    {
        if((bool)knockdownMediums)
        {
            return CombatSystem.Hit_Strength.HARD;
        }
            return CombatSystem.Hit_Strength.MEDIUM; 
    }
    /// <summary>
    /// This part's own values come first, in the order knockdownMediums, radious, cooldown, and the
    /// base values follow from index 3.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues 
    { 
        get 
        { 
            var baseValues = base.UpgradeValues; 
            var values = new IUpgradableValue[baseValues.Length+3];
            values[0] = knockdownMediums;
            values[1] = radious;
            values[2] = cooldown;
            baseValues.CopyTo(values, 3);
            return values;
        } 
    }

    public Texture2D HeadHUDTexture;

    public UpgradeFloat cooldown;
    public float cooldownTimer;

    /// <summary>
    /// Ready once the timer reaches the current cooldown value, inclusive.
    /// </summary>
    public bool CanAttack()
    {
        if(cooldownTimer >= (float)cooldown)
        {
            return true;
        }
        return false;
    }

    public void ResetTimer()
    {
        cooldownTimer = 0;
    }


    public override void UpdatePart()
    {
        base.UpdatePart();
        if(!isCollectible
            && Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK
                && Level_Controller.player.currentState.CheckGround())
        {
            // Scaled by the player's speedFactor, and advances only while the part is collected
            // and the player is walking and grounded.
            cooldownTimer += Level_Controller.player.speedFactor*Time.deltaTime;
        }
    }
    public override void DrawGUI(Rect rect, float time)
    {
        if(!isCollectible)
        {
            // Shifts the rect by half the screen size and uses its bottom edge, rect.y +
            // rect.height, for the vertical position.
            widgets[0].SetRect(-Screen.width/2+rect.x, -Screen.height/2+rect.y+rect.height, rect.width, rect.height);
            widgets[0].width = (int)rect.width;
            widgets[0].height = (int)rect.height;
            UnityEngine.Color c = Color.white;
            c.a = time;
            widgets[0].color = c;
            UISprite s = (UISprite)widgets[0];
            s.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
            s.spriteName = HeadHUDTexture.name;
            s.type = UISprite.Type.Filled;
            s.fillDirection = UISprite.FillDirection.Horizontal ;
            
            // An empty timer gives a fill of 0.35. A timer at half the cooldown gives 0.35 + 0.65
            // × 0.5 = 0.675.
            s.fillAmount = 1-0.65f+0.65f*(cooldownTimer/(float)cooldown);
            DrawLevelIndicator(rect, 0, rect.height/3);
        }
    }
}
