/*
 * Shows one player stat as a row of icons whose count follows an eased copy of the stat, adding
 * and removing icons as it rises or falls. UpdateElement lerps currentValue toward the stat and
 * clears every icon when the sign flips, so icons are recreated with the positive or negative
 * picture. It grows or shrinks the widget array through AddWidget and RemoveWidget, colours the
 * icons, and then RecalculateWidgets sets each icon's fill. ResizeSprites tightens the spacing so
 * the row fits the element's aspect ratio.
 */
using UnityEngine;
using QuavoVio.Extensions;

namespace Camera_GUI.GUI.HUD
{
	class HUDStat : HUDElement
	{	
		/// <summary>
		/// Stat to display within this instance.
		/// </summary>
		public enum Stat
		{
			DamageBoost,
			PhysicalResistance,
			ElectricResistance,
			PlasmaResistance,
		}
		
		[SerializeField]
		private Texture	statPic;
		/// <summary>
		/// Negative texture
		/// </summary>
		[SerializeField]
		private Texture statNegativePic;
		
		/// <summary>
		/// Eased, signed copy of the stat; its absolute value is the number of lit icons, with a
		/// partly filled last icon.
		/// </summary>
		float currentValue;
		float targetValue;
		float currentTime; // current time
		float setTime; // the time that we set targetValue.
		bool interpolating;
		float interpolationTime = 1.0f; // total time to interpolate for
		
		[SerializeField]
		private Color statColor = Color.white;
		[SerializeField]
		private Color negColor = Color.white;
		[SerializeField]
		private Color statColorReducing = Color.white;
		/// <summary>
		/// Stat to display
		/// </summary>
		[SerializeField]
		private Stat stat;
		
		/// <summary>
		/// Largest step between icon origins as a fraction of icon height; 1 places icons edge to
		/// edge.
		/// </summary>
		[SerializeField]
		private float minOverlap = 0.75f;
		
		/// <summary>
		/// Whether to display from left to right, or right to left
		/// </summary>
		[SerializeField]
		private bool leftToRight = true;
		
		UnityEngine.Rect prevArea;
		
		int GetPlayerStatValue(Player_CharacterController player)
		{
			switch (stat)
			{
				case Stat.DamageBoost:
					return player.damageBoost;
				case Stat.PhysicalResistance:
					return player.physicalHitResistance;
				case Stat.ElectricResistance:
					return player.electricalHitResistance;
				case Stat.PlasmaResistance:
					return player.plasmaHitResistance;
				default:
					throw new System.InvalidOperationException("Unknown player stat '" + stat + "'");
			}
		}
		
		/// <summary>
		/// Add a NGUI widget to the collection.
		/// </summary>
		/// <param name="positive">
		/// If <c>true</c>, the sprite is positive. If <c>false</c>, the sprite is negative.
		/// </param>
		void AddWidget(bool positive)
		{
			int index = widgets.Length;
			UISprite sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			sprite.color = new Color(1f, 1f, 1f, 0f);
			sprite.atlas = GUI_NGUI_Manager._instance.atlas;
			Texture spriteTexture;
			// The picture follows the sign of currentValue at creation time, so icons have to be
			// rebuilt when the sign changes.
			if (this.currentValue < 0f && this.statNegativePic != null)
			{
				spriteTexture = statNegativePic;
			}
			else
			{
				spriteTexture = statPic;
			}
			sprite.spriteName = spriteTexture.name;
			// Later icons get a higher depth and draw over the earlier icons they overlap; names
			// read like HUDStat_DamageBoost03.
			sprite.depth = -10 + index;
			sprite.type = UISprite.Type.Filled;
			sprite.fillDirection = UISprite.FillDirection.Horizontal;
			sprite.invert = !leftToRight;
			sprite.pivot = UIWidget.Pivot.TopRight;
			sprite.gameObject.name = string.Format("HUDStat_{0}{1:00}", stat, index);
			
			widgets = widgets.Add<UIWidget>(sprite); //Copy to an array of one more element and add the additional element
			ResizeSprites();
		}
		
		/// <summary>
		/// Removes the last NGUI widget from the collection
		/// </summary>
		void RemoveWidget()
		{
			UIWidget sprite = widgets[widgets.Length - 1];
			GUI_NGUI_Manager._instance.panel.RemoveWidget(sprite);
			UnityEngine.Object.Destroy(sprite.gameObject);
			widgets = widgets.Slice(0, widgets.Length - 1);
			ResizeSprites();
		}
		
		void ResizeSprites()
		{
			float newHeight = Rect.width / Rect.height;
			// Rect width over height is how many square icons fit, and the step shrinks when more
			// icons exist; e.g. Rect 300x50 holds 6, so 10 icons step by min(0.75, 6 / 10) = 0.6
			// of the height.
			float minOverlap = widgets.Length == 0 ? 1.0f : Mathf.Min(this.minOverlap, newHeight / widgets.Length);
			for (int i = 0; i < widgets.Length; ++i)
			{
				UISprite sprite = (UISprite)widgets[i];
				if (leftToRight)
				{
					sprite.SetRect(
						Area.x + Area.height * (i*minOverlap) - Screen.width / 2,
						Screen.height / 2 - Area.y - Area.height,
						Area.height,
		               	Area.height);
				}
				else
				{
					// Right to left starts one icon in from Area.xMax and moves left.
					sprite.SetRect(
						Area.xMax - Area.height * (i*minOverlap + 1f) - Screen.width / 2,
						Screen.height / 2 - Area.y - Area.height,
						Area.height,
		               	Area.height);
				}
				sprite.width = Mathf.RoundToInt(Area.height);
				sprite.height = Mathf.RoundToInt(Area.height);
			}
		}
		
		public override void InitializeElement() {
			prevArea = Area;
			widgets = new UIWidget[0];
			RecalculateWidgets();
		}
		
		public override void UpdateElement(float seconds, float globalHUDAlpha) {
			Player_CharacterController c = Level_Controller.player;
				
			if (!c) {
				// Reset so a later player's stat eases up from zero.
				currentValue = 0f;
				return;
			}
			
			if (!Area.Equals(prevArea)) {
				prevArea = Area;
				ResizeSprites();
			}
			
			int value = GetPlayerStatValue(c);
			
			bool recalculate = false;
			
			float origCurrentValue = currentValue;
			currentValue = Mathf.Lerp(currentValue, value, 2.0f * seconds);
			// A sign change clears all icons, and the loops below add them back with the matching
			// picture.
			if ((origCurrentValue < 0f && currentValue > 0f) ||
				(currentValue < 0f && origCurrentValue > 0f))
			{
				//Remove all
				while (widgets.Length > 0)
				{
					RemoveWidget();
				}
			}
			
			float absCurrentValue = Mathf.Abs(currentValue);
			float absValue = Mathf.Abs(value);
			//Add or remove the correct amount
			if (absCurrentValue > widgets.Length)
			{
				// Adds icons until their count covers the value within 0.05; e.g. 2.3 with two
				// icons adds a third, while 2.04 adds none.
				while (absCurrentValue > widgets.Length + 0.05f)
				{
					AddWidget(currentValue > 0);
				}
				recalculate = true;
			}
			else if (absCurrentValue > absValue)
			{
				// While shrinking, drops icons beyond the one holding the fraction; e.g. 2.3 keeps
				// three icons because 3 is not above 3.25.
				while (widgets.Length > absCurrentValue + 0.95f)
				{
					RemoveWidget();
				}
				recalculate = true;
			}
			
			//Interpolation
			if (Mathf.Abs(targetValue - value) > 0.05f)
			{
				targetValue   = value;
				setTime = Time.realtimeSinceStartup;
				interpolating = true;
				
				recalculate = true;
			}
			else if (interpolating)
			{
				recalculate = true;
				if (Mathf.Abs(targetValue - currentValue) < 0.05f) {
					currentValue = targetValue;
					interpolating = false;
				}
			}
			
			float t = (Time.realtimeSinceStartup - setTime) / interpolationTime;
			// Color.Lerp clamps t, so the fade lasts interpolationTime (1 second).
			UnityEngine.Color color = UnityEngine.Color.Lerp(statColorReducing, currentValue >= 0f ? statColor : negColor, t);
			for (int i = 0; i < widgets.Length; ++i)
			{
				UISprite sprite = (UISprite)widgets[i];
				// Icons at or past the absolute eased value are transparent, which also hides any
				// fill left on them.
				if (i >= absCurrentValue) {
					sprite.color = new Color(1f, 1f, 1f, 0f);
				} else {
					sprite.color = color * globalHUDAlpha;
				}
			}
			
			if (recalculate) RecalculateWidgets();
		}
		
		protected override void RecalculateWidgets()
		{
			if (widgets.Length == 0 || Level_Controller.player == null)
			{
				return;
			}
			int nPlayerStatValue = Mathf.Abs(GetPlayerStatValue(Level_Controller.player));
			float nCurrentValue = Mathf.Abs(currentValue);
			for (int i = 0; i < widgets.Length; ++i)
			{
				UISprite sprite = (UISprite)widgets[i];
				// Icons up to the stat's absolute value fill by how much of the eased value lies
				// past them; e.g. eased 2.6 with stat 2 gives icons 0 and 1 fill 1 and icon 2 fill
				// 0.6.
				if (i <= nPlayerStatValue)
				{
					float fillAmount = 1.0f;
					if (nCurrentValue > i && nCurrentValue < i+1) fillAmount = nCurrentValue - i; else
					if (nCurrentValue < i) fillAmount = 0f;
					sprite.fillAmount = fillAmount;  //Stat amount as fill amount
				}
				else
				{
					// Icons past the stat exist only while the eased value shrinks toward it, and
					// they fill full, partly or not at all by the same fraction.
					float fillAmount = 0f;
					if (nCurrentValue > i+1) fillAmount = 1.0f; else
					if (i < nCurrentValue && nCurrentValue < i+1) fillAmount = nCurrentValue - i;
					sprite.fillAmount = fillAmount;  //Stat amount as fill amount
				}
			}
		}
	}

}
