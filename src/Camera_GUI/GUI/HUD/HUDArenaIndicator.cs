/*
 * Slides an arena warning or arena clear banner across the screen on one NGUI sprite.
 * SetArenaWarning and SetArenaClear choose the sprite and start the slide-in, and ClearMessage
 * starts the slide-out; each of the three resets the shared timer. UpdateElement animates only
 * while one of the two flags is set.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDArenaIndicator : HUDElement
	{
		private bool displayingMessage = false;
		private bool hidingMessage = false;
		private float arenaTimer = 0f;

		public Texture2D arenaClearTexture;
		public Texture2D arenaWarningTexture;

		private UISprite sprite;

		public override void InitializeElement()
		{
			widgets = new UIWidget[1];

			sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[0] = sprite;
			sprite.gameObject.name = "ArenaMessage";

			// The sprite starts transparent and with a zero rect, so nothing shows until a Set
			// method runs.
			sprite.SetRect(0, 0, 0, 0);
			sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			sprite.atlas = GUI_NGUI_Manager._instance.atlas;
			sprite.spriteName = arenaClearTexture.name;
			sprite.pivot = UIWidget.Pivot.TopLeft;
			sprite.depth = 9;

		}

		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			if (displayingMessage || hidingMessage)
			{

				arenaTimer += seconds;

				// The phase runs from 0 to 0.5 while showing and from 0.5 to 1 while hiding, so
				// the cosine goes 1, then 0, then -1, and alpha (1 - |cos|) peaks when the banner
				// is fully shown.
				float sinFactor = 0f;
				if (displayingMessage)
				{
					sinFactor = Mathf.Min(arenaTimer, 0.5f);
				}
				else
				{
					// On the frame that clears the flag, the phase is still clamped to 1, so that
					// frame draws with alpha 0.
					if (arenaTimer > 0.5f) hidingMessage = false;

					sinFactor = Mathf.Min(1.0f, 0.5f + arenaTimer);
				}
				sinFactor = Mathf.Cos(Mathf.PI * sinFactor);

				Color c = Color.white;
				c.a = 1.0f - Mathf.Abs(sinFactor);
				sprite.color = c;
				
				// On a 1920-wide screen x = -1440 + 1200 * (1 - cos), giving -1440 at the start,
				// -240 when shown and 960 when hidden; y works out to -width/12 using integer
				// division.
				sprite.SetRect(-Screen.width / 2 - Screen.width / 4 + (Screen.width + Screen.width / 4) / 2 * (1 - sinFactor),
					-Screen.height / 2 + Screen.height/2 - Screen.width/12, Screen.width / 3, Screen.width / 12);
				// These lines replace the size given to SetRect with width/4 by width/16.
				sprite.width = Screen.width / 4;
				sprite.height = Screen.width / 16;				
			}
		}

		public void SetArenaWarning()
		{
			displayingMessage = true;
			hidingMessage = false;
			sprite.spriteName = arenaWarningTexture.name;
			arenaTimer = 0.0f;
		}

		public void SetArenaClear()
		{
			displayingMessage = true;
			hidingMessage = false;
			sprite.spriteName = arenaClearTexture.name;
			arenaTimer = 0.0f;

		}

		public void ClearMessage()
		{
			hidingMessage = true;
			displayingMessage = false;
			arenaTimer = 0.0f;
		}
	}
}
