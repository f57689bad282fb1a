/*
 * Draws letterbox bars for cinematics and handles the skip input. SetCinematicIn takes control
 * from the player, and then UpdateElement grows the top and bottom bars while lowering
 * Game_Controller.globalHUDAlpha by the same amount. SetCinematicOut reverses this. Separately,
 * Unity's Update polls for a two-press skip that sets cinematicSkipped.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDCinematic : HUDElement
	{
		public float cinematicFadeTime = 0.5f;
		
		private bool cinematicSkipActive = false;
		public bool cinematicSkippable = false;

		private float cinematiSkipTimer = 0.0f;

		/// <summary>
		/// Starts above cinematicFadeTime, so the first update clamps it and the bars begin fully
		/// drawn.
		/// </summary>
		private float cinematicFadeTimer = 2.0f;
		public Texture2D fade_Texture;

		public bool cinematicSkipped = false;
		public UIWidget skipIcon;

		private MenuController menuController;
		/// <summary>
		/// The result of FindObjectOfType is cached, and the search repeats while no MenuController
		/// exists.
		/// </summary>
		private MenuController MenuController
		{
			get
			{
				if(menuController == null)
				{
					menuController = FindObjectOfType<MenuController>();
				}
				return menuController;
			}
		}

		public override void InitializeElement()
		{
			// The first two slots hold the top and bottom bars. Their pivots let each bar grow
			// inward from its own screen edge.
			widgets = new UIWidget[3];

			UISprite topSprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[0] = topSprite;
			topSprite.SetRect(0, 0, 0, 0);
			topSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			topSprite.atlas = GUI_NGUI_Manager._instance.atlas;
			topSprite.spriteName = fade_Texture.name;
			topSprite.pivot = UIWidget.Pivot.TopLeft;
			topSprite.depth = 8;
			
			UISprite bottomSprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[1] = bottomSprite;
			bottomSprite.SetRect(0, 0, 0, 0);
			bottomSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			bottomSprite.atlas = GUI_NGUI_Manager._instance.atlas;
			bottomSprite.spriteName = fade_Texture.name;
			bottomSprite.pivot = UIWidget.Pivot.BottomLeft;
			bottomSprite.depth = 8;

		}

		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			// The timer counts up during a cinematic and down once control returns, and it is
			// clamped to the range from 0 to cinematicFadeTime.
			if (!Game_Controller.isInControl)
			{
				cinematicFadeTimer += seconds;
			}
			else
			{
				cinematicFadeTimer -= seconds;				
			}

			if (cinematicFadeTimer > cinematicFadeTime)
			{
				cinematicFadeTimer = cinematicFadeTime;
			}

			if (cinematicFadeTimer < 0.0f)
			{
				cinematicFadeTimer = 0.0f;
				cinematiSkipTimer = 0.0f;
			}

			if (cinematicFadeTimer > 0.0f)
			{
				float fade = cinematicFadeTimer / this.cinematicFadeTime;

				// The skip timer advances only once the bars are fully in; the clamp above makes
				// fade exactly 1.
				if (cinematicSkipActive && fade == 1.0f)
				{
					cinematiSkipTimer += seconds;
				}

				RecalculateWidgets();
			}
			else
			{
				// Once the bars are gone, this restores full HUD alpha and makes both bars
				// transparent.
				Game_Controller.globalHUDAlpha = 1.0f;
				widgets[0].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				widgets[1].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			}
		}

		// EVENTS
		public void SetCinematicIn()
		{
			Game_Controller.isInControl = false;
			Level_Controller.outOfGameplay = true;
			cinematicSkipActive = false;
			cinematicSkippable = true;
			cinematicSkipped = false;
		}

		public void SetCinematicIn(bool skippable)
		{
			Game_Controller.isInControl = false;
			Level_Controller.outOfGameplay = true;
			cinematicSkipActive = false;
			cinematicSkippable = skippable;
			cinematicSkipped = false;
		}

		/// <summary>
		/// This leaves cinematicSkipped unchanged and hides the skip icon.
		/// </summary>
		public void SetCinematicOut()
		{
			Game_Controller.isInControl = true;
			Level_Controller.outOfGameplay = false;
			cinematicSkipActive = false;
			skipIcon.gameObject.SetActive(false);
		}

		protected override void RecalculateWidgets()
		{
			if (widgets.Length > 0)
			{
				float fade = cinematicFadeTimer / this.cinematicFadeTime;
				Game_Controller.globalHUDAlpha = 1.0f - fade;

				Rect safetyRect = GUI_HUD.SafetyArea;
				// The bar height is the safe area's top margin plus one eighth of its height,
				// scaled by fade; for example, yMin 40 and height 800 give 140 at full fade. The
				// extra pixel on each edge, and the +2 on the size, stretch the bars past the
				// screen edges.
				float barSize = (safetyRect.yMin + safetyRect.height / 8.0f) * fade;
				widgets[0].SetRect(
					-Screen.width / 2 - 1, -Screen.height / 2 - 1,
					Screen.width + 2, barSize + 2);
				widgets[0].width = Screen.width + 2;
                widgets[0].height = (int)(barSize + 2);
				widgets[0].color = Color.white * fade;

				widgets[1].SetRect(
					-Screen.width / 2 - 1, Screen.height / 2 - barSize,
					Screen.width + 2, barSize + 2);
				widgets[1].width = Screen.width + 2;
				widgets[1].color = Color.white * fade;
                widgets[1].height = (int)(barSize + 2);
			}
		}

		private void Update()
		{
			UpdateCinematic();
		}

		/// <summary>
		/// The first button press shows the skip icon and replays its tweens from the start. A
		/// second press marks the cinematic as skipped. Input is ignored when the cinematic is not
		/// skippable, when the player has control, or while a menu is displayed.
		/// </summary>
		private void UpdateCinematic()
		{
			if (!cinematicSkippable) return;
			if (Game_Controller.isInControl || MenuController.MenuDisplayed) return;
			if (GameInput.AnyButtonPressed())
			{
				if (!cinematicSkipActive)
				{
					cinematicSkipActive = true;
					skipIcon.gameObject.SetActive(true);
					UITweener[] tweens = skipIcon.GetComponents<UITweener>();
					foreach(var tween in tweens)
					{
						tween.ResetToBeginning();
						tween.PlayForward();
					}
				}
				else
				{
					cinematicSkipped = true;
					skipIcon.gameObject.SetActive(false);
				}
			}
		}

	}
}
