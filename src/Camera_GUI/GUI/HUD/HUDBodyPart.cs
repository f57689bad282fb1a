/*
 * Draws the part equipped in one of four player slots and slides it out and back in when that
 * slot's part changes. On a change, currentTime counts down to zero and then previousPart becomes
 * the new part. While the part stays the same, the timer counts up to partFadeTime, which drives
 * both the slide offset and the alpha.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDBodyPart : HUDElement
	{
		public enum PartType
		{
			Head,
			Body,
			Arm,
			Leg
		};

		public PartType type;

		public Texture2D levelIndicatorTexture;
		public Texture2D nothingEquippedHUD;

		private float currentTime = 0.0f;
		private float partFadeTime = 0.2f;
		private Rect rectHUD;

		private CollectiblePart previousPart = null;

		public override void InitializeElement()
		{
			// Keeps the texture's aspect ratio: a 200x100 texture with a Rect width of 80 gives a
			// height of 40.
			this.Rect = new Rect(Rect.x, Rect.y, Rect.width, (nothingEquippedHUD.height / (float)nothingEquippedHUD.width) * Rect.width);
		}

		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			Player_CharacterController player = Level_Controller.player;
			CollectiblePart currentPart = null;
			// With no player, currentPart stays null, and the shown part slides out like any other
			// change.
			if (player)
			{
				
				switch (type)
				{
					case PartType.Head:
						currentPart = player.part_head;
						break;
					case PartType.Body:
						currentPart = player.part_body;
						break;
					case PartType.Arm:
						currentPart = player.part_arm;
						break;
					case PartType.Leg:
						currentPart = player.part_leg;
						break;
				}				
			}

			// The swap to the new part happens only after the countdown reaches zero, so the old
			// part finishes sliding out first.
			if (previousPart != currentPart)
			{
				currentTime -= seconds;
				if (currentTime < 0.0f)
				{
					currentTime = 0.0f;
					if (previousPart != null) previousPart.EraseGUI(Area, (currentTime / partFadeTime) * globalHUDAlpha);
					previousPart = currentPart;
				}
			}
			else
			{
				currentTime += seconds;
				if (currentTime > partFadeTime)
				{
					currentTime = partFadeTime;
				}
			}

			// At time 0 the part sits two widths to the right of Area, and at partFadeTime it sits
			// at Area.x. The rect uses Area as it stands before RecalculateArea runs.
			Rect partRect = new Rect(Area.x + Area.width * 2f * (1.0f - currentTime / partFadeTime), Area.y, Area.width, Area.height);
			this.RecalculateArea();
			// Nothing is drawn while the slot is empty. Alpha is the time fraction scaled by
			// globalHUDAlpha.
			if ((currentPart != null) && (previousPart))
				previousPart.DrawGUI(partRect, (currentTime / partFadeTime) * globalHUDAlpha);
		}
	}
}
