/*
 * Keeps one NGUI label in sync with the public color and text fields and with Area's size on every
 * update.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDDialogLabel : HUDElement
	{
		public Color color;
		public UIFont font;
		public string text;
		public UILabel label;

		public override void InitializeElement()
		{
			widgets = new UIWidget[1];

			label = NGUITools.AddWidget<UILabel>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[0] = label;
			label.SetRect(0, 0, 0, 0);
			label.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			label.bitmapFont = font;
			label.fontSize = 24;
			label.overflowMethod = UILabel.Overflow.ShrinkContent;
			label.pivot = UIWidget.Pivot.TopLeft;
			label.depth = 1;

			// The label stays invisible until something sets a visible colour.
			color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}

		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			if (label)
			{
				label.color = color;
				label.text = text;
				// The fractional part of the Area size is dropped, and ShrinkContent shrinks the
				// text to fit that box.
				label.width = (int)Area.width;
				label.height = (int)Area.height;
			}
		}
	}
}
