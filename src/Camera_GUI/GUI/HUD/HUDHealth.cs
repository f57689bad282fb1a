/*
 * Draws the player's health as a row of icon slots, each slot worth two health points and built
 * from three stacked filled sprites. InitializeElement creates all the sprites once. UpdateElement
 * eases a displayed value toward CurrentHealth / 2 every frame, picks colours and visibility, and
 * calls RecalculateWidgets while the two values still differ; that call places the sprites and
 * sets their fill. When health drops, the top layer shows the new value in health_Color while the
 * layer below drains from the old value in health_Color_Down. After any change the fill colour
 * fades in from white over camera_Health_Time seconds.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDHealth : HUDElement
	{	
		public Color	health_Color;
		public Color	health_Color_Back;
		public Color	health_Color_Down;
	    public Texture	health_Pic;
	    /// <summary>
	    /// Displayed health in slot units, eased toward CurrentHealth / 2; slot i is partly filled
	    /// while this lies between i and i + 1.
	    /// </summary>
	    private	float	camera_Health;
		/// <summary>
		/// Target and start time of the current colour fade; the interpolating flag stops a new
		/// start time from being recorded until camera_Health reaches the target.
		/// </summary>
		private	float	camera_Health_Target;
		private	float	camera_Health_CurrentTime;
		private	float	camera_Health_SetTime;
		private bool	camera_Health_interpolating;
		private float	camera_Health_Time = 1.0f;
	    private float	mainAlpha;
		
		public override void InitializeElement()
		{
			// Height is the width divided by half of maxPossibleHealth, using integer division;
			// e.g. width 400 with maxPossibleHealth 20 gives 400 / 10 = 40.
			Rect = new Rect(Rect.x, Rect.y, Rect.width, Rect.width / (Player_CharacterController.maxPossibleHealth/2));
			
			// Three sprites per slot, ordered background, fill, current at indices 3k, 3k+1 and
			// 3k+2; the update and layout loops rely on that order.
			widgets = new UIWidget[Player_CharacterController.maxPossibleHealth * 3];
			
			for (int i = 0; i < widgets.Length; i++)
			{
				UISprite sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
				widgets[i] = sprite;
				int maxCount = i / 3;
				
				sprite.SetRect(
					Area.x + Area.height * maxCount,
					Area.y,
					Area.height,
	               	Area.height);
				
				sprite.color = new Color(1f, 1f, 1f, 0f);
				sprite.atlas = GUI_NGUI_Manager._instance.atlas;
				sprite.spriteName = health_Pic.name;
				// Higher depth draws on top, so current (-2) covers fill (-3), which covers
				// background (-4).
				if (i % 3 == 0)
				{
					sprite.depth = -4;
					sprite.gameObject.name = "Health_Background";
				}
				else if ((i + 2) % 3 == 0)
				{
					sprite.depth = -3;
					sprite.gameObject.name = "Health_Fill";
				}
				else
				{
					sprite.depth = -2;
					sprite.gameObject.name = "Health_Current";
				}
				
				sprite.type = UISprite.Type.Filled;
				sprite.fillDirection = UISprite.FillDirection.Horizontal;
				sprite.pivot = UIWidget.Pivot.TopLeft;
			}
			
			RecalculateWidgets();
		}
		
		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			Player_CharacterController c = Level_Controller.player;
		
			if (c != null)
			{				
				// A factor of 2 * seconds closes that share of the gap each frame; e.g. displayed
				// 5, target 3, seconds 0.1 gives 5 + (3 - 5) * 0.2 = 4.6.
				float eased = Mathf.Lerp(camera_Health, c.CurrentHealth / 2.0f, 2.0f * seconds);
				// A step too small to move the value means the ease has stalled; settle on the target.
				camera_Health = (eased == camera_Health && seconds > 0f) ? c.CurrentHealth / 2.0f : eased;

	            mainAlpha = globalHUDAlpha;
				
				Color Temp_Color;
				
				// A displayed value above actual health means health is falling, so the draining
				// layer uses the down colour.
				if(camera_Health > c.CurrentHealth / 2.0f) Temp_Color = health_Color_Down;
				else Temp_Color = health_Color;
			    	
			    // Color.Lerp clamps t to 0..1, so the colour starts white at the set time and
			    // reaches the full colour after camera_Health_Time (1 second).
			    float t = (Time.realtimeSinceStartup - camera_Health_SetTime) / camera_Health_Time;
			    Temp_Color = Color.Lerp (Color.white, Temp_Color, t);
			    
			    if(camera_Health_Target != c.CurrentHealth / 2.0f && !camera_Health_interpolating)
			    {
			    	camera_Health_interpolating = true;
			    	camera_Health_Target = c.CurrentHealth / 2.0f;
			    	camera_Health_SetTime = Time.realtimeSinceStartup;
			    }
			    
			   	for (int i = 0; i < Player_CharacterController.maxPossibleHealth; i++)
			   	{
					UISprite sprite_Back = (UISprite)widgets[i * 3];
					UISprite sprite_Fill = (UISprite)widgets[i * 3 + 1];
					UISprite sprite_Current = (UISprite)widgets[i * 3 + 2];
					
					if (i >= Mathf.RoundToInt(c.MaxHealth / 2))
					{
						sprite_Back.color = new Color(1f, 1f, 1f, 0f);
						sprite_Fill.color = new Color(1f, 1f, 1f, 0f);
						sprite_Current.color = new Color(1f, 1f, 1f, 0f);
					}
					else
					{
						sprite_Back.color = health_Color_Back * mainAlpha;
						
						
						if (i >= camera_Health) {
							sprite_Fill.color = new Color(1f, 1f, 1f, 0f);
						} else {
			            	sprite_Fill.color = Temp_Color * mainAlpha;
			            }
			            
			            sprite_Fill.color = Temp_Color * mainAlpha;
			            
			            // The current layer hides on slots at or past actual health, and also
			            // while healing (actual above displayed), so during healing only the
			            // rising fill layer shows.
			            if (i >= c.CurrentHealth / 2.0f || c.CurrentHealth / 2.0f > camera_Health) {
			            	sprite_Current.color = new Color(1f, 1f, 1f, 0f);
			            } else {
			            	sprite_Current.color = health_Color * mainAlpha;
			            }
					}
				}
				
				// Layout and fill are refreshed only while the eased value is moving; once it
				// matches, the flag clears so the next change can restart the fade.
				if(c.CurrentHealth / 2.0f != camera_Health) RecalculateWidgets();
				else camera_Health_interpolating = false;
			}
			else
				camera_Health = 0f;
		}
		
		protected override void RecalculateWidgets()
		{
			if (widgets.Length > 0)
			{
				Player_CharacterController c = Level_Controller.player;
				
		        if (c != null)
				{
					for (int i = 0; i < Player_CharacterController.maxPossibleHealth; i++)
					{
						UISprite sprite_Back = (UISprite)widgets[i * 3];
						UISprite sprite_Fill = (UISprite)widgets[i * 3 + 1];
						UISprite sprite_Current = (UISprite)widgets[i * 3 + 2];
						
						// Area is in top-left screen coordinates; this converts it to
						// centre-origin, y-up coordinates with y as the bottom edge. E.g. at
						// 1920x1080, with Area (10, 20), height 40 and slot 2: x = 10 + 80 - 960 =
						// -870 and y = 540 - 20 - 40 = 480.
						sprite_Back.SetRect(Area.x + Area.height * i - Screen.width / 2, Screen.height / 2 - Area.y - Area.height, Area.height, Area.height);
						sprite_Back.width = Mathf.RoundToInt(Area.height);
						sprite_Back.height = Mathf.RoundToInt(Area.height);
						
						sprite_Fill.SetRect(Area.x + Area.height * i - Screen.width / 2, Screen.height / 2 - Area.y - Area.height, Area.height, Area.height);
						sprite_Fill.width = Mathf.RoundToInt(Area.height);
						sprite_Fill.height = Mathf.RoundToInt(Area.height);
						
						sprite_Current.SetRect(Area.x + Area.height * i - Screen.width / 2, Screen.height / 2 - Area.y - Area.height, Area.height, Area.height);
						sprite_Current.width = Mathf.RoundToInt(Area.height);
						sprite_Current.height = Mathf.RoundToInt(Area.height);
						
						if (i < Mathf.RoundToInt(c.MaxHealth / 2))
						{
							float fillAmount = 1f;
							// Slot i fills by the part of camera_Health past i; e.g. 3.4 fills
							// slots 0 to 2 fully, slot 3 to 0.4 and later slots to 0.
							if (camera_Health > i && camera_Health < i + 1) fillAmount = camera_Health - i; else
							if (camera_Health < i) fillAmount = 0f;
				            sprite_Fill.fillAmount = fillAmount;  //Health amount as fill amount
				            
				            fillAmount = 1f;
							// Only the partial slot is cut here; slots past actual health keep
							// fill 1 and are hidden by the colour set in UpdateElement.
							if (c.CurrentHealth / 2.0f > i && c.CurrentHealth / 2.0f < i + 1) fillAmount = c.CurrentHealth / 2.0f - i;
				            sprite_Current.fillAmount = fillAmount;  //Health amount as fill amount
						}
					}
				}
			}
		}
	}
}
