/*
 * Shows one of the player's three weapon slots, chosen by position, as a large icon in widgets[0]
 * plus one small pip per upgrade level. Each frame the icon grows and brightens while its weapon
 * is the current one. A texture change requested through ChangeToWeapon fades the icon out, swaps
 * the texture, rebuilds the pips with SetSmallWidgets and fades back in. RecalculateWidgets lays
 * out the icon and the lit pips, and runs on a texture swap or a level change.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDWeapon : HUDElement
	{	
		/// <summary>
		/// Seconds the slot has moved toward its selected state, kept within 0..weaponChangeTime.
		/// </summary>
		private float weaponIn; //How far forth this weapon has come
		public Texture2D currentWeaponTexture = null; //Used internally to show the currently equipped weapon
		private Texture2D nextWeaponTexture = null;  //Used internally to preloaded the weapon to be used next
		/// <summary>
		/// Counts down to zero while a texture change is pending and back up to weaponFadeTime
		/// afterwards, so a swap takes two fade times.
		/// </summary>
		private float weaponFadeTimer; //Used to time the transition between the current and stored weapon
		public Texture2D noWeaponTexture = null; //Specified within the inspector, used to display 'no weapon'
		public Texture2D levelIndicatorTexture = null; //Specified within the inspector, used to indicate weapon level
		
		CollectiblePart relatedWeapon = null; //Weapon 
		int weaponLevel = 0;
		int storedLevel = 0; //Used to update the weapon widgets if the level changes
		
		/// <summary>
		/// Time it takes to change weapon
		/// </summary>
		private float weaponChangeTime = 0.2f;
		
		/// <summary>
		/// Time it takes to fade between 2 different textures
		/// </summary>
		private float weaponFadeTime = 0.2f;
		
		private float weaponAlpha = 1.0f;
		
		public enum WeaponPosition
		{
			Left,
			Centre,
			Right
		}
		
		public WeaponPosition position = WeaponPosition.Centre;
		
		public override void InitializeElement()
		{
			// Keeps a texture requested through ChangeToWeapon before initialisation; the shown
			// texture starts as the no-weapon picture.
			if(!nextWeaponTexture) nextWeaponTexture = noWeaponTexture;
			currentWeaponTexture = noWeaponTexture;
				
			widgets = new UIWidget[4];
			
			UISprite sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[0] = sprite;

			sprite.SetRect(0f, 0f, 0f, 0f);
			sprite.color = new Color(1f, 1f, 1f, 0f);
			sprite.atlas = GUI_NGUI_Manager._instance.atlas;
			sprite.spriteName = noWeaponTexture.name;
			sprite.depth = -2;
			
			//Add 3 upgrade items
			sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			// These pips are placeholders; SetSmallWidgets replaces them with one per max level
			// when a swap or a null texture first triggers it.
			widgets[1] = sprite;
			
			sprite.SetRect(0f, 0f, 0f, 0f);
			sprite.color = new Color(1f, 1f, 1f, 0f);
			sprite.atlas = GUI_NGUI_Manager._instance.atlas;
			sprite.spriteName = levelIndicatorTexture.name;
			sprite.depth = -1;
			
			sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[2] = sprite;
			
			sprite.SetRect(0f, 0f, 0f, 0f);
			sprite.color = new Color(1f, 1f, 1f, 0f);
			sprite.atlas = GUI_NGUI_Manager._instance.atlas;
			sprite.spriteName = levelIndicatorTexture.name;
			sprite.depth = -1;
			
			sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widgets[3] = sprite;
			
			sprite.SetRect(0f, 0f, 0f, 0f);
			sprite.color = new Color(1f, 1f, 1f, 0f);
			sprite.atlas = GUI_NGUI_Manager._instance.atlas;
			sprite.spriteName = levelIndicatorTexture.name;
			sprite.depth = -1;
			
			RecalculateWidgets();
		}
		
		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			//Select current weapon
			Player_CharacterController player = Level_Controller.player;
			// Cleared each frame so it stays null when there is no player.
			relatedWeapon = null;
			
			if(!player)
			{
				return;
			}
			
			
			//Check which one we are
			switch (position)
			{
				case WeaponPosition.Centre:
					relatedWeapon = player.defaultWeapon;
				break;
				case WeaponPosition.Left:
					relatedWeapon = player.leftWeapon;
				break;
				case WeaponPosition.Right:
					relatedWeapon = player.rightWeapon;
				break;
				default:
					throw new System.InvalidOperationException("No WeaponPosition '" + position + "' known");
			}
			
			// The slot comes forward only when the player's current weapon is this slot's weapon
			// and is not null; otherwise it recedes.
			if (player.current_Weapon == relatedWeapon && player.current_Weapon != null)
			{
				weaponIn += seconds;
				if (weaponIn > weaponChangeTime) weaponIn = weaponChangeTime;
			}
			else
			{
				weaponIn -= seconds;
				if (weaponIn < 0) weaponIn = 0;
			}
			
			// E.g. weaponIn 0.1 of 0.2 gives alpha 0.75 and scale 1.25; a fully selected slot is
			// opaque at 1.5 times size, and an unselected one is half transparent at normal size.
			weaponAlpha = 0.5f + 0.5f * weaponIn / weaponChangeTime;
			Scale = 1.0f + weaponIn / weaponChangeTime * 0.5f;
			
			// Alpha combines the fade, the selection alpha and the HUD alpha, so the icon is
			// invisible at the midpoint of a swap.
			var weaponColor = new Color(1f, 1f, 1f, (weaponFadeTimer / weaponFadeTime * weaponAlpha) * globalHUDAlpha);
			widgets[0].color = weaponColor;
			if(nextWeaponTexture != null && widgets != null) {
				if(currentWeaponTexture != nextWeaponTexture) {
					weaponFadeTimer -= seconds;
					// At zero the icon is invisible, so the texture is swapped and the pips
					// rebuilt for the new weapon before fading back in.
					if(weaponFadeTimer < 0)
					{
						weaponFadeTimer = 0;
						currentWeaponTexture = nextWeaponTexture;
						this.SetSmallWidgets();
						this.RecalculateWidgets();
					}
				} else {
					weaponFadeTimer += seconds;
					if(weaponFadeTimer > weaponFadeTime) weaponFadeTimer = weaponFadeTime;
					// A level change while no swap is pending only relays out the pips.
					if(relatedWeapon && relatedWeapon.GetLevel() != storedLevel) {
						storedLevel = relatedWeapon.GetLevel();
						this.RecalculateWidgets();
					}
				}
			} else {
				// A null request falls back to the no-weapon picture, which the next frame then
				// fades to.
				nextWeaponTexture = noWeaponTexture;
				this.SetSmallWidgets();
			}
		}
		
		/// <summary>
		/// Sets the widgets to the correct amount
		/// </summary>
		void SetSmallWidgets() {
			// The icon widget is kept and every pip is removed from the panel and replaced;
			// storedLevel is synced to the current level.
			UIWidget badWidget = widgets[0];
			for(int i=1; i<widgets.Length; ++i) {
				GUI_NGUI_Manager._instance.panel.RemoveWidget(widgets[i]);
				Object.Destroy(widgets[i]);
			}
			
			int maxLevel = 0;
			storedLevel = 0;
			if(relatedWeapon != null) {
				storedLevel = relatedWeapon.GetLevel();
				maxLevel = relatedWeapon.GetMaxLevel();
			}
			
			// One icon plus GetMaxLevel pips, or the icon alone when there is no weapon.
			widgets = new UIWidget[1+maxLevel];
			widgets[0] = badWidget;
			
			for (int i = 1; i < widgets.Length; i++)
			{
				UISprite sprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
				widgets[i] = sprite;
	
				sprite.SetRect(0f, 0f, 0f, 0f);
				sprite.color = new Color(1f, 1f, 1f, 0f);
				sprite.atlas = GUI_NGUI_Manager._instance.atlas;
				sprite.spriteName = levelIndicatorTexture.name;
				sprite.depth = -2;
			}
		}
		
		protected override void RecalculateWidgets()
		{
			if(widgets.Length > 0)
			{
				if(widgets[0] != null)
				{
					// Converts Area to centre-origin, y-up coordinates using whole-pixel values.
					widgets[0].SetRect(Mathf.FloorToInt(Mathf.FloorToInt(Area.x) - Screen.width / 2), 
									   Mathf.FloorToInt(Screen.height / 2 - Mathf.FloorToInt(Area.y) - Mathf.FloorToInt(Area.height)), 
									   Mathf.FloorToInt(Area.width), 
									   Mathf.FloorToInt(Area.height));
					widgets[0].width = Mathf.FloorToInt(Area.width);
					widgets[0].height = Mathf.FloorToInt(Area.height);
					
					((UISprite)widgets[0]).spriteName = currentWeaponTexture.name;
				}
				
				if(relatedWeapon)
				{
					int numUpgradeItems = relatedWeapon.GetLevel();
					for(int i=1; i<widgets.Length; ++i)
					{
						// Pips 1 to level are placed leftward from the right edge of the area,
						// each a square a third of the height tall; e.g. area 90x60 gives pip size
						// 20, pip 1 at offset 70 and pip 2 at 50. The rest are hidden.
						if(numUpgradeItems >= i)
						{
							// Pips copy the icon's colour as it is at the moment this runs.
							widgets[i].color = widgets[0].color;
							widgets[i].SetRect(Mathf.FloorToInt(Mathf.FloorToInt(Area.x) - Screen.width / 2) + Mathf.FloorToInt(Area.width - Area.height / 3f * i), 
											   Mathf.FloorToInt(Screen.height / 2 - Mathf.FloorToInt(Area.y) - Mathf.FloorToInt(Area.height)), 
											   Mathf.FloorToInt(Area.height / 3f), 
											   Mathf.FloorToInt(Area.height / 3f));
							widgets[i].width = Mathf.FloorToInt(Area.height / 3f);
							widgets[i].height = Mathf.FloorToInt(Area.height / 3f);
						}
						else
						{
							widgets[i].color = new Color(1f, 1f, 1f, 0f);
						}
					}
				}
			}
		}
		
		public void ChangeToWeapon(Texture2D nextTexture)
		{
			// The fade in UpdateElement picks up the change on the next frame.
			nextWeaponTexture = nextTexture;
		}
		
		public void RemoveWeapon()
		{
			ChangeToWeapon(noWeaponTexture);
		}
	}
}
