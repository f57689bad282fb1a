using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	/// <summary>
	/// Custom Unity HUD Element. Used for fading screen in and out: Fade from black to picture as well as black screens
	/// </summary>
	public class HUDFade : HUDElement
	{
		public UnityEngine.Texture2D fade_Texture; //texture used for initializing the UI element
		
		public float fadeTimer;

		public static HUDFade _instance;
		
		//whether the screen is fading in or out
		public bool isFading = false;
		
		//the time for the fade in or out
		public float fadeTime = 1.0f;
		
		//whether the screen is faded out or in (maximum)
		public bool fadeFinished = false;
		
		/// <summary>
		/// Initializes and creates the HUD Element
		/// </summary>
		public override void InitializeElement()
		{
			widgets = new UIWidget[1];
			var sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[0] = sprite;
			sprite.SetRect(0, 0, 0, 0);
			// The sprite starts fully transparent, so the screen is not covered until a fade
			// begins.
			sprite.color = new Color(1, 1, 1, 0);
            sprite.atlas = GUI_NGUI_Manager._instance.atlas;
            sprite.spriteName = this.fade_Texture.name;
			
			sprite.pivot = UIWidget.Pivot.TopLeft;
			// The large depth draws the fade sprite above the other HUD widgets.
			sprite.depth = 10000;
			
			HUDFade._instance = this;
		}

		protected override void DestroyElement ()
		{
			base.DestroyElement ();
			
			if(HUDFade._instance == this)
				HUDFade._instance = null;
		}
		
		/// <summary>
		/// Updates the element's color values depending on the fade timer
		/// </summary>
		/// <param name='seconds'>
		/// Seconds which passed since last call.
		/// </param>
		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			// isFading being true means the screen is going towards black; fadeTimer runs from 0
			// (clear) up to fadeTime (black).
			if (isFading)
				fadeTimer += seconds;
			else
				fadeTimer -= seconds;
			if (fadeTimer >= fadeTime)
			{
				fadeTimer = fadeTime;
				fadeFinished = true;
			}
			else if (fadeTimer < 0)
			{
				fadeTimer = 0;
				isFading = false;
				fadeFinished = false;
			}
			//there is only one widget
			var color = Color.white;
			// Alpha is the fraction of fadeTime elapsed; with fadeTime 2 and fadeTimer 0.5 it is
			// 0.25. A fadeTime of zero makes this divide by zero.
			color.a = fadeTimer / fadeTime;
			widgets[0].color = color;
		}
		
		public void SetFadedOut()
		{
			this.fadeTimer = fadeTime;
			this.isFading = true;

			RecalculateWidgets();
		}
		
		public void SetFadeIn(float time)
		{
			this.fadeTime = time;
			// fadeTimer is only raised, never lowered, so fading in starts from fully black. If
			// the fade is already partway, it continues from that point.
			if (time > fadeTimer)
				this.fadeTimer = time;
			this.isFading = false;
			this.fadeFinished = true;

			RecalculateWidgets();
		}
		
		public void SetFadeOut(float time)
		{
			this.fadeTime = time;
			this.fadeFinished = false;
			this.isFading = true;

			RecalculateWidgets();
		}

		/// <summary>
		/// Recalculates the area of the widget (only 1 widget) based on the screen's size.
		/// This is overriden to always resize the widget to cover the full screen.
		/// </summary>
		protected override void RecalculateWidgets()
		{
			//there is only one widget
			if (widgets.Length > 0)
			{
				// The sprite is one pixel larger than the screen on every side, so rounding of the
				// half-screen offsets leaves no visible edge.
				widgets[0].SetRect(-Screen.width / 2 - 1, -Screen.height / 2 - 1, Screen.width + 2, Screen.height + 2);
				widgets[0].width = Screen.width + 2;
				widgets[0].height = Screen.height + 2;
			}
		}

		public void FadeIn(float time)
		{
            StartCoroutine(this.CustomFadeIn(time));
		}

		//needed in order to wait some time after fading
		private System.Collections.IEnumerator CustomFadeIn(float time)
        {
            // This uses the static instance rather than this object, so it acts on whichever
            // HUDFade registered last.
            _instance.SetFadeOut(0.5f);
            //make the screen completely black before actually fading in
            yield return new WaitForSeconds(1);
            _instance.SetFadeIn(time);
        }
	}
}
