/*
 * Head part that charges a cooldown timer while the player walks or runs on ground, tells the
 * laser attack when it may fire, and draws a HUD icon filled by that charge. The laser attack
 * state calls CanAttack, then ResetTimer when it starts, and reads radious and warmup from here.
 */
using UnityEngine;

public class BdssHead : HeadPart {
    public UpgradeFloat radious;
    public UpgradeFloat cooldown;
    public UpgradeFloat warmup;
    public Texture2D HeadHUDTexture;

    private float cooldownTimer;

    protected override IUpgradableValue[] UpgradeValues {
        get {
            // Own three values come first, then the base class values are copied in from index 3.
            IUpgradableValue[] parent = base.UpgradeValues;
            IUpgradableValue[] complete = new IUpgradableValue[parent.Length + 3];
            complete[0] = radious;
            complete[1] = cooldown;
            complete[2] = warmup;
            parent.CopyTo (complete, 3);

            return complete;
        }
    }

    public bool CanAttack () {
        return cooldownTimer >= (float)cooldown;
    }

    public void ResetTimer () {
        cooldownTimer = 0f;
    }

    public override void UpdatePart () {
        base.UpdatePart ();

        if (!isCollectible) {
            CharacterState.StateType playerState = Level_Controller.player.currentState.stateType;
            if (playerState == CharacterState.StateType.WALK || playerState == CharacterState.StateType.RUN) {
                if (Level_Controller.player.currentState.CheckGround ()) {
                    // Charge scales with the player's speed factor, so a slowed player charges
                    // more slowly; nothing here stops the timer at the cooldown value.
                    cooldownTimer += Level_Controller.player.speedFactor * Time.deltaTime;
                }
            }
        }
    }

    public override void DrawGUI (Rect rect, float time) {
        if (!isCollectible) {
            widgets[0].SetRect (-Screen.width / 2 + rect.x, -Screen.height / 2 + rect.y + rect.height, rect.width, rect.height);
            widgets[0].width = (int) rect.width;
            widgets[0].height = (int) rect.height;
            Color iconColor = Color.white;
            iconColor.a = time;
            widgets[0].color = iconColor;

            UISprite gui = (UISprite) widgets[0];
            gui.atlas = Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.atlas;
            gui.spriteName = HeadHUDTexture.name;
            gui.type = UISprite.Type.Filled;
            gui.fillDirection = UISprite.FillDirection.Horizontal;
            // Fill is 0.3475 at an empty timer and 1 at full charge; at half the cooldown it is 1
            // - 0.6525 * 0.5 = 0.67375.
            gui.fillAmount = 1f - 0.6525f * (1f - (cooldownTimer / (float)cooldown));

            DrawLevelIndicator (rect, 0, rect.height / 3f);
        }
    }
}
