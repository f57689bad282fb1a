using System;
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	/// <summary>
	/// HUD Element assets are used for displaying Info on the player's/camera screen
	/// </summary>
	public class HUDElement : MonoBehaviour
	{
		//the area that the NGUI Widgets which belong to this HUDElement are supposed to cover
		public UIWidget[] widgets;

		private Pivot? prevPivot = null;
		public Pivot pivot;

		public HUDElement relativeTo;

        private Rect? prevRect = null;
        public Rect rect;

		private float prevScale;
		public float scale = 1;

		//calculated on-demand in RecalculateArea()
		public Rect Area { get; private set; }
		
		/// <summary>
		/// Subclasses that lay out their widgets themselves set this to false so that
		/// RecalculateWidgets leaves them alone.
		/// </summary>
		protected bool autoRecalculateWidgets = true;

		public Pivot Pivot
		{ 
			get {  return this.pivot; } 
			set {  this.pivot = value; }
		}

		public HUDElement RelativeTo
		{
			get {  return this.relativeTo; } 
			set {  this.relativeTo = value; }
		}

		public Rect Rect
		{ 
			get { return this.rect; } 
			set 
			{  
				this.rect = value;
				RecalculateArea();
			}
		}

		public float Scale
		{ 
			get { return this.scale; } 
			set {  this.scale = value; }
		}

		public bool Dirty
		{
			get {
				//always true unless all properties are the same
                return !(prevPivot == Pivot && prevRect == Rect
                    && Mathf.Abs(prevScale - Scale) <= 0.002f);
			}
		}

		public virtual void InitializeElement() {}
		
		/// <summary>
		/// Updates the element's logic. You must override this method when creating your own HUD Element subclass.
		/// You have to override this method when creating your own HUD Element subclass.
		/// </summary>
		/// <param name="seconds">Seconds passed this update last call</param>
		/// <param name="globalHUDAlpha">
		/// a multiplayer value between 0 and 1 which should reflect the HUD Manager global opacity's setting.
		/// Note: Your widgets are responsible for applying this. If you don't, changing this value has no effect
		/// on your element.
		/// </param>
		public virtual void UpdateElement(float seconds, float globalHUDAlpha)
		{
			// Subclasses must override this without calling the base method, because the base
			// always throws.
			throw new NotImplementedException("You must override HUDElement.Update Element");
		}

		public void RecalculateArea()
		{
			//see if we have to calculate area by ourselves or if we depend on another hud element
			if (RelativeTo == null)
			{
				// Area is computed in the safety area's coordinates: Rect is a fraction of the
				// safety area, offset by its min corner, with y growing downwards.
				this.Area = CalculateArea(GUI_HUD.SafetyArea);
			}
			else
			{
				// The parent's Area is read as it stands, so the parent must be recalculated
				// before this element or the result follows its stale area.
				this.Area = CalculateRelativeArea(GUI_HUD.SafetyArea);
			}

			//mark dirty flags false
			prevPivot = this.Pivot;
			// Storing the current values here makes Dirty false until Pivot, Rect or Scale changes
			// again.
			prevRect = this.Rect;
			prevScale = this.Scale;

			//sue to the modified area, we have to recalculate our widgets' areas
			RecalculateWidgets();
		}

		protected virtual void RecalculateWidgets()
		{
			if (autoRecalculateWidgets)
			{
				foreach (UIWidget widget in widgets)
				{
					if (widget != null)
					{
						// NGUI places widgets relative to the screen centre with y pointing up, so
						// x shifts by half the screen width and y is flipped. With a 1920x1080
						// screen and an Area of (100, 50, 200, 80) this gives (-860, 410, 200,
						// 80).
						widget.SetRect(
							Mathf.FloorToInt(Mathf.FloorToInt(this.Area.x) - Screen.width / 2), 
							Mathf.FloorToInt(Screen.height / 2 - Mathf.FloorToInt(this.Area.y) - Mathf.FloorToInt(this.Area.height)), 
							Mathf.FloorToInt(this.Area.width), 
							Mathf.FloorToInt(this.Area.height));
						// Width and height are set again after SetRect so that the widget's size
						// matches the floored Area size.
						widget.width = Mathf.FloorToInt(this.Area.width);
						widget.height = Mathf.FloorToInt(this.Area.height);
					}
				}
			}
		}

		#region private funcs

		private Rect CalculateArea(Rect safetyArea)
		{
			float x, y, w, h;

			//calculate width and height
			w = Rect.width * safetyArea.width * this.Scale;
			// Height is scaled by the safety area's width, not its height, so Rect.width and
			// Rect.height keep their aspect ratio. On a 1000x500 safety area a Rect of 0.1 by 0.1
			// at scale 1 gives 100 by 100.
			h = Rect.height * safetyArea.width * this.Scale;

			//Rect.x and Rect.y are interpreted depending on pivot.
			//Rect.x and Rect.y refer here to the element's origin
			switch (pivot)
			{
				case Pivot.Centre:
					x = (Rect.xMin-Rect.width*0.5f) * safetyArea.width;
					y = (Rect.yMin-Rect.height*0.5f) * safetyArea.height;
					break;
				case Pivot.Left:
					x = Rect.xMin * safetyArea.width;
					y = (Rect.yMin-Rect.height*0.5f) * safetyArea.height;
					break;
				case Pivot.Right:
					x = (Rect.xMin-Rect.width) * safetyArea.width;
					y = (Rect.yMin-Rect.height*0.5f) * safetyArea.height;
					break;
				case Pivot.Top:
					x = (Rect.xMin-Rect.width*0.5f) * safetyArea.width;
					y = Rect.yMin * safetyArea.height;
					break;
				case Pivot.Bottom:
					x = (Rect.xMin-Rect.width*0.5f) * safetyArea.width;
					// For bottom pivots Rect.yMin is the bottom edge, so the scaled height is
					// subtracted to get the top.
					y = Rect.yMin * safetyArea.height-h;
					break;
				case Pivot.LeftTop:
					x = Rect.xMin * safetyArea.width;
					y = Rect.yMin * safetyArea.height;
					break;
				case Pivot.LeftBottom:
					x = Rect.xMin * safetyArea.width;
					y = Rect.yMin * safetyArea.height-h;
					break;
				case Pivot.RightTop:
					x = (Rect.xMin-Rect.width) * safetyArea.width;
					y = Rect.yMin * safetyArea.height;
					break;
				case Pivot.RightBottom:
					x = (Rect.xMin-Rect.width) * safetyArea.width;
					y = Rect.yMin * safetyArea.height-h;
					break;
				case Pivot.RightBottomCorner:
					// The corner pivots shift x by w times Scale, so Scale is applied twice on
					// this axis.
					x = (Rect.xMin-Rect.width) * safetyArea.width + w*this.Scale;
					y = Rect.yMin * safetyArea.height-h;
					break;
				case Pivot.LeftBottomCorner:
					x = Rect.xMin * safetyArea.width - w*this.Scale;
					y = Rect.yMin * safetyArea.height-h;
					break;
				case Pivot.RightTopCorner:
					x = (Rect.xMin-Rect.width) * safetyArea.width + w*this.Scale;
					y = Rect.yMin * safetyArea.height;
					break;
				case Pivot.LeftTopCorner:
					x = Rect.xMin * safetyArea.width - w*this.Scale;
					y = Rect.yMin * safetyArea.height;
					break;
				case Pivot.Left_Top:
					x = Rect.xMin*safetyArea.width;
					y = (Rect.yMin-Rect.height*0.5f)*safetyArea.height;
					break;
				case Pivot.Left_Bottom:
					x = Rect.xMin * safetyArea.width;
					y = (Rect.yMin-Rect.height*0.5f) * safetyArea.height;
					break;
				case Pivot.Right_Top:
					x = (Rect.xMin-Rect.width) * safetyArea.width;
					y = (Rect.yMin-Rect.height*0.5f) * safetyArea.height;
					break;
				case Pivot.Right_Bottom:
					x = (Rect.xMin - Rect.width) * safetyArea.width;
					y = (Rect.yMin - Rect.height*0.5f) * safetyArea.height;
					break;
				default:
					// Every Pivot value has to be listed here; a value added to the enum without a
					// case throws once the area is recalculated.
					throw new InvalidOperationException("Unknown Pivot '" + pivot + "'");
			}
			
			// Only the absolute case adds the safety area origin; CalculateRelativeArea builds on
			// the parent's Area, which already contains it.
			return new Rect(safetyArea.xMin + x, safetyArea.yMin + y, w, h);
		}

		private Rect CalculateRelativeArea(Rect safetyArea)
		{
			Rect parentArea = RelativeTo.Area;

			float x, y, w, h;

			//calulate width and height the same as in CalculateArea
			w = Rect.width * safetyArea.width * this.Scale;
			h = Rect.height * safetyArea.width * this.Scale;

			//calculate x and y the same as in CalculateArea, but
			//relative to parent.
			switch (Pivot)
			{
				case Pivot.Left:
					// Offsets from the parent are scaled by the safety area's width on both axes,
					// so relative spacing stays uniform when the screen's aspect ratio changes.
					x = parentArea.xMin - (Rect.width + Rect.xMin) * safetyArea.width * this.Scale;
					y = parentArea.yMin + parentArea.height*0.5f - (Rect.height*0.5f + Rect.yMin)
							* safetyArea.width * this.Scale;
					break;
				case Pivot.Right:
					x = parentArea.xMax + Rect.xMin * safetyArea.width * this.Scale;
					y = parentArea.yMin + parentArea.height*0.5f - (Rect.height*0.5f + Rect.yMin)
							* safetyArea.width * this.Scale;
					break;
				case Pivot.Top:
					x = parentArea.xMin + parentArea.width*0.5f - (Rect.width * 0.5f + Rect.xMin)
							* safetyArea.width * this.Scale;
					y = parentArea.yMin - (Rect.height + Rect.yMin) * safetyArea.width * this.Scale;
					break;
				case Pivot.Centre:
					x = parentArea.xMin + parentArea.width*0.5f - (Rect.width * 0.5f + Rect.xMin)
							* safetyArea.width * this.Scale;
					y = parentArea.yMin + parentArea.height*0.5f - (Rect.height*0.5f + Rect.yMin)
							* safetyArea.width * this.Scale;
					break;
				case Pivot.Bottom:
					x = parentArea.xMin + parentArea.width * 0.5f - (Rect.width * 0.5f + rect.xMin)
							* safetyArea.width * this.Scale;
					y = parentArea.yMax + Rect.yMin * safetyArea.width * this.Scale;
					break;
				case Pivot.LeftTop:
					x = parentArea.xMin + Rect.xMin * safetyArea.width * this.Scale;
					y = parentArea.yMin - (Rect.height + Rect.yMin) * safetyArea.width * this.Scale;
					break;
				case Pivot.LeftBottom:
					x = parentArea.xMin + Rect.xMin * safetyArea.width * this.Scale;
					y = parentArea.yMax + Rect.yMin * safetyArea.width	* this.Scale;
					break;
				case Pivot.RightTop:
					x = parentArea.xMax - (Rect.width + Rect.xMin) * safetyArea.width * this.Scale;
					y = parentArea.yMin - (Rect.height + Rect.yMin) * safetyArea.width * this.Scale;
					break;
				case Pivot.RightBottom:
					x = parentArea.xMax - (Rect.width + Rect.xMin) * safetyArea.width * this.Scale;
					y = parentArea.yMax + Rect.yMin * safetyArea.width * this.Scale;
					break;
				case Pivot.RightBottomCorner:
					x = parentArea.xMax - (Rect.width + Rect.xMin) * safetyArea.width * this.Scale + w;
					y = parentArea.yMax + Rect.yMin * safetyArea.width * this.Scale;
					break;
					case Pivot.LeftBottomCorner:
					x = parentArea.xMin + Rect.xMin * safetyArea.width * this.Scale - w;
					y = parentArea.yMax + Rect.yMin * safetyArea.width * this.Scale;
					break;
				case Pivot.RightTopCorner:
					x = parentArea.xMax - (Rect.width + Rect.xMin) * safetyArea.width * this.Scale + w;
					y = parentArea.yMin - (Rect.height + Rect.yMin) * safetyArea.width * this.Scale;
					break;
				case Pivot.LeftTopCorner:
					x = parentArea.xMin + Rect.xMin * safetyArea.width * this.Scale - w;
					y = parentArea.yMin - (Rect.height + Rect.yMin) * safetyArea.width * this.Scale;
					break;
				case Pivot.Left_Top:
					x = parentArea.xMax + Rect.xMin * safetyArea.width * this.Scale;
					y = parentArea.yMin - Rect.yMin * safetyArea.width * this.Scale;
					break;
				case Pivot.Left_Bottom:
					x = parentArea.xMax + Rect.xMin * safetyArea.width * this.Scale;
					y = parentArea.yMin + parentArea.height - (Rect.height + Rect.yMin) * safetyArea.width * this.Scale;
					break;
				case Pivot.Right_Top:
					x = parentArea.xMax + Rect.xMin * safetyArea.width * this.Scale;
					y = parentArea.yMin - Rect.yMin * safetyArea.width * this.Scale;
					break;
				case Pivot.Right_Bottom:
					x = parentArea.xMax + Rect.xMin * safetyArea.width * this.Scale;
					y = parentArea.yMin + parentArea.height - (Rect.height + Rect.yMin) * safetyArea.width * this.Scale;
					break;
				default:
					throw new InvalidOperationException("Unknown Pivot '" + this.Pivot + "'");
			}
			
			return new Rect(x, y, w, h);
		}

		#endregion
	
		private void OnDestroy() 
		{
			DestroyElement();
			
			// The implicit Unity bool conversion is false when the manager is missing or has
			// already been destroyed, which is usually the case during shutdown.
			bool hasInstance = GUI_NGUI_Manager._instance;
            //destroy all widgets for us
            foreach (UIWidget widget in widgets)
            {
				//unregister from panel if manager is available, is usually false if we're just exiting the game
				if(hasInstance)
                	GUI_NGUI_Manager._instance.panel.RemoveWidget(widget);
                // This destroys only the widget component and leaves its GameObject in place.
                GameObject.Destroy(widget);
            }
		}

		protected virtual void DestroyElement() { }
		
    }
}
