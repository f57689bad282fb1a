/*
 * Shows one NGUI sprite whose colour is copied from the public color field every frame. Setting
 * Texture changes the sprite as well, once the widget exists.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDDialogBox : HUDElement
	{
		// PROPERTIES
		public Texture2D texture;
		public Texture2D Texture
		{
			get { return this.texture;}

			set
			{
				this.texture = value;

				// Before InitializeElement runs, widgets is null, so the setter only stores the
				// texture.
				if (this.widgets != null && this.widgets[0] != null)
				{
					((UISprite)this.widgets[0]).spriteName = value.name;
				}
			}
		}

		public Color color;

		// METHODS
		public override void InitializeElement()
		{
			widgets = new UIWidget[1];

			UISprite sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[0] = sprite;
			sprite.SetRect(0, 0, 0, 0);
			sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			sprite.atlas = GUI_NGUI_Manager._instance.atlas;
			sprite.spriteName = texture.name;
			sprite.depth = 0;
		}

		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			// Each frame overwrites the widget colour with color, so globalHUDAlpha has no effect
			// here.
			foreach (UIWidget widget in this.widgets)
			{
				widget.color = this.color;
			}
		}
	}
}
