/*
 * Pulses one overlay sprite when the player's health falls below a threshold that follows health
 * down. Each drop below lowHealthThreshold restarts a six-second run of two-second sine pulses and
 * lowers the threshold to the new health, so the run doesn't restart until health drops again.
 * Healing above the threshold raises it back, capped at maxLowHealthThreshold, and hides the
 * sprite.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	class HUDLowHealth : HUDElement
	{	
		public Texture	health_low_Texture;
		
		int maxLowHealthThreshold = 6;
		int lowHealthThreshold = 6;
		float healthLowTime = 2.0f;
	    /// <summary>
	    /// Starts equal to healthLowLongTimer, so no pulse runs until health first drops below the
	    /// threshold.
	    /// </summary>
	    float healthLowTimer = 6.0f;
		float healthLowLongTimer = 6.0f;
		
		public Color health_Color = Color.white;
		
		public override void InitializeElement()
		{
			widgets = new UIWidget[1];
				UISprite sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
				widgets[0] = sprite;

				sprite.SetRect(0f, 0f, 0f, 0f);
				sprite.color = new Color(1f, 1f, 1f, 0f);
				sprite.atlas = GUI_NGUI_Manager._instance.atlas;
				sprite.spriteName = health_low_Texture.name;
				sprite.depth = -2;
				sprite.pivot = UIWidget.Pivot.TopLeft;
		}
		
		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			Player_CharacterController c = Level_Controller.player;
				
			if (!c) {
				return;
			}
			
			if (healthLowTimer < healthLowLongTimer || c.CurrentHealth < lowHealthThreshold)
			{
				if (healthLowTimer >= healthLowLongTimer)
				{
					healthLowTimer = 0f;
					lowHealthThreshold = c.CurrentHealth;
					Color temp_Color = health_Color;
					temp_Color.a = 0f;
					widgets[0].color = temp_Color;
				}
				else
				{
					healthLowTimer += Time.deltaTime;
					
					// The phase runs from 0 to 1 every healthLowTime, and sin(pi * phase) rises
					// and falls; e.g. timer 2.5 gives phase 0.25 and alpha about 0.71 times the
					// HUD alpha.
					float circleTimer = healthLowTimer % healthLowTime;
					float alpha = circleTimer / healthLowTime;
					
					Color PrehealthColor = health_Color;
			        PrehealthColor.a = Mathf.Sin(Mathf.PI * alpha) * globalHUDAlpha;
					    
				    widgets[0].color = PrehealthColor;
				}
			}
			else if (c.CurrentHealth > lowHealthThreshold)
			{
				lowHealthThreshold = Mathf.Min(c.CurrentHealth, maxLowHealthThreshold);
				
				widgets[0].color = new Color(1f,1f,1f,0f);
			}
		}
	}

}
