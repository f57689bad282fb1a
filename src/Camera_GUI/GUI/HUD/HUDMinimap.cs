/*
 * Shows the minimap render texture inside a border sprite, with both aligned to the element's
 * Area. InitializeElement checks once for a Minimap object in the scene and caches the answer in
 * working. Without one, no widgets are created and the update and layout methods return at once.
 * RecalculateWidgets insets the texture by a border scaled to screen width and crops its UVs to
 * keep its aspect ratio, while UpdateElement only applies alpha.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDMinimap : HUDElement
	{	
     	public RenderTexture minimapTexture;
     	public Texture2D minimapBackground;
		
		private float hudAlpha;
		
		public float minimapBorderSize = 2f;
		
		public float minimapBgAlpha = 0.25f;
	    
	    [SerializeField]
	    private int guiDepth = -5;
	    
	    /// <summary>
	    /// Null means not yet looked up; InitializeElement sets it once and later calls reuse it.
	    /// </summary>
	    private System.Nullable<bool> working = null;
	    
	    private UnityEngine.Color bgColor;
		
		/// <summary>
		/// Area converted from top-left screen coordinates to centre-origin, y-up coordinates, with
		/// y as the bottom edge.
		/// </summary>
		private UnityEngine.Rect BackgroundArea {
			get {
				UnityEngine.Rect area = Area;
				return new UnityEngine.Rect(area.x - Screen.width / 2, Screen.height / 2 - area.y - area.height, area.width, area.height);
			}
		}
		
		private UnityEngine.Rect MinimapArea {
			get {
				// Inset per side in pixels; e.g. size 2 at screen width 1920 gives 2 * 0.001 *
				// 1920 = 3.84.
				float border = this.minimapBorderSize * 0.001f * (float)Screen.width;
				UnityEngine.Rect area = Area;
				return new UnityEngine.Rect(area.x - Screen.width / 2 + border, Screen.height / 2 - area.y - area.height + border, area.width - 2f * border, area.height - 2f * border);
			}
		}
		
		public override void InitializeElement()
		{
			if(working == null) {
				Minimap minimap = Object.FindObjectOfType<Minimap>();
				if(minimap) {
					working = true;
				} else {
					working = false;
				}
			}
			
			if(!working.Value) {
				return;
			}
				
			widgets = new UIWidget[2];
			
			UITexture minimapWidget = NGUITools.AddWidget<UITexture>(GUI_NGUI_Manager._instance.panel.gameObject);
			minimapWidget.name = "Minimap Texture";
			widgets[0] = minimapWidget;
			minimapWidget.color = new UnityEngine.Color(1f, 1f, 1f, 0f);
			minimapWidget.mainTexture = minimapTexture;
			minimapWidget.pivot = UIWidget.Pivot.BottomLeft; //Equivalent to GUI
			minimapWidget.depth = guiDepth + 0;
			
			UISprite minimapBorder = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			minimapBorder.name = "Minimap Border";
			widgets[1] = minimapBorder;
			minimapBorder.color = new UnityEngine.Color(1f, 1f, 1f, 0f);
			minimapBorder.atlas = GUI_NGUI_Manager._instance.atlas;
			minimapBorder.spriteName = minimapBackground.name;
			minimapBorder.type = UISprite.Type.Filled;
			minimapBorder.fillDirection = UISprite.FillDirection.Horizontal;
			minimapBorder.pivot = UIWidget.Pivot.BottomLeft; //Equivalent to GUI
			// The border sits one depth step above the texture, so it draws over it.
			minimapBorder.depth = guiDepth + 1;
			
			RecalculateWidgets();
		}
		
		public override void UpdateElement(float seconds, float globalHUDAlpha)
		{
			if(working == null || working.Value == false) {
				return;
			}
			
			if(widgets.Length > 0) {
				// The texture uses minimapBgAlpha times the HUD alpha; the border uses the HUD
				// alpha alone.
				widgets[0].alpha = minimapBgAlpha*globalHUDAlpha;
				widgets[1].alpha = globalHUDAlpha;
			}
		}
		
		protected override void RecalculateWidgets() {
			if(working == null || working.Value == false) {
				return;
			}
			
			if(widgets.Length > 0) {
				UnityEngine.Rect minimapWidgetArea = this.MinimapArea;
				UITexture minimapWidget = (UITexture)widgets[0];
				minimapWidget.SetRect(minimapWidgetArea.x, minimapWidgetArea.y, minimapWidgetArea.width, minimapWidgetArea.height);
				// The int casts drop any fractional pixel from the width and height.
				minimapWidget.width = (int)minimapWidgetArea.width;
				minimapWidget.height = (int)minimapWidgetArea.height;
				
				//Create a uv rect to ensure that the texture is not stretched
				float minimapTexWidth = minimapTexture.width;
				float minimapTexHeight = minimapTexture.height;
				float minimapTexRatio = minimapTexWidth / minimapTexHeight;

				{
					//Ratio in the UV coordinates
					float ratio = Rect.width / Rect.height;
					float ratioInv = minimapTexHeight / minimapTexWidth;
					
					float tempRatio = Rect.height / Rect.width;
					
					// The side that is too long is cropped and centred. E.g. a 200x100 Rect over a
					// 256x256 texture has ratio 2 above 1, so uvWidth is 1; tempRatio 0.5 is below
					// ratioInv 1, so uvHeight is 0.5 and uvRect is (0, 0.25, 1, 0.5).
					float uvWidth = ratio > minimapTexRatio ? 1f : ratio / minimapTexRatio;
					float uvHeight = tempRatio > ratioInv ? 1f : tempRatio / ratioInv;
					
					minimapWidget.uvRect = new UnityEngine.Rect((1f- uvWidth) / 2f, (1f- uvHeight) / 2f, uvWidth, uvHeight);
					
					UnityEngine.Rect minimapBorderArea = this.BackgroundArea;
					UISprite minimapBorder = (UISprite)widgets[1];
					minimapBorder.SetRect(minimapBorderArea.x, minimapBorderArea.y, minimapBorderArea.width, minimapBorderArea.height);
					minimapBorder.width = (int)minimapBorderArea.width;
					minimapBorder.height = (int)minimapBorderArea.height;
				}
			}
		}
	}
}
