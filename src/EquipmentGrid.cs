/*
 * Builds a scrolling grid of EquipmentButton cells inside a panel, one per CollectiblePart.
 * Populate creates the widgets, links keyboard navigation with wrap-around, lays out the anchors
 * and then refreshes a counter label. Update scrolls the panel so the selected cell stays inside
 * the anchor band captured on the first Populate. The counter text is rebuilt on enable, on
 * Populate, and when the Translator toggles raw text IDs through the ShowIDs callback, whose
 * subscription is held in showIDsDisposer until disable or destroy.
 */
using System;
using LocaleLib;
using UnityEngine;

public class EquipmentGrid : MonoBehaviour, ITextReplacer {
	public GameObject equipmentButton;
	public int columns;
	/// <summary>
	/// The grid is indexed [column, row] and starts empty, so UpdateCounts works before Populate
	/// and shows 0/0.
	/// </summary>
	public GameObject[,] grid = new GameObject[0, 0];
	public float padding = 0.05f;
	public float scrollingSpeed = 1f;
	public UIAtlas atlas;
	public UILabel descriptor;
	public MenuCharacterHolder holder;
	public Transform panel;
	public UIWidget panelUI;
	float originalAnchorTop;
	float originalAnchorBottom;
	public static Vector3 selectedPos;
	public Camera camera;
	public UILabel percentage;
	private IDisposable showIDsDisposer;
	private bool showID;
	public CollectiblePart[] parts;
	public Texture2D lockedTexture;
	public Texture2D unseenTexture;
	Color c;

	void OnEnable() {
		showIDsDisposer = Translator.SubscribeToEnabledIDs(this);
		UpdateCounts ();
	}

	void OnDisable() {
		// OnDisable and OnDestroy both release the subscription, and nulling it makes the second
		// call do nothing.
		if (showIDsDisposer != null) {
			showIDsDisposer.Dispose ();
			showIDsDisposer = null;
		}
	}

	void OnDestroy() {
		if (showIDsDisposer != null) {
			showIDsDisposer.Dispose ();
						showIDsDisposer = null;
				}
	}

	public void ShowIDs (bool show) {
		showID = show;
		UpdateCounts ();
	}

	void Update()
	{
		if (UICamera.selectedObject)
		{
			Vector3 pos = camera.WorldToScreenPoint(UICamera.selectedObject.transform.position);
			float ratio = pos.y / Screen.height;
			// ratio is the selected object's height as a fraction of the screen, compared with the
			// panel's original relative anchors. Above the top bound the panel moves down and
			// below the bottom bound it moves up, at scrollingSpeed per second, until the object
			// is back inside.
			if (ratio > originalAnchorTop) {
				panelUI.topAnchor.relative -= Time.deltaTime * scrollingSpeed;
				panelUI.bottomAnchor.relative -= Time.deltaTime * scrollingSpeed;
			}
			if (ratio < originalAnchorBottom) {
				panelUI.topAnchor.relative += Time.deltaTime * scrollingSpeed;
				panelUI.bottomAnchor.relative += Time.deltaTime * scrollingSpeed;
			}
		}
	}

	public void Populate()
	{	
		// The default Color equals Color.clear, so a clear value means the descriptor color has
		// not been captured yet; the captured color becomes the text color of seen parts.
		if (c == Color.clear) {
			c = descriptor.color;
		}
		// A zero top anchor means the band has not been captured yet; on later calls the panel is
		// reset to the band, undoing any scrolling.
		if (originalAnchorTop == 0f) {
			originalAnchorTop = panelUI.topAnchor.relative;
			originalAnchorBottom = panelUI.bottomAnchor.relative;
		} else {
			panelUI.topAnchor.relative = originalAnchorTop;
			panelUI.bottomAnchor.relative = originalAnchorBottom;
		}

		foreach(GameObject go in this.grid)
		{
			if(go != null)
			{
				DestroyImmediate(go);
			}
		}

		int totalRows = 0;
		// Ceiling division: 10 parts in 4 columns give 2 full rows plus 1 for the remainder, so 3
		// rows.
		totalRows =  this.parts.Length / this.columns;
		if (this.parts.Length % this.columns > 0) {
			totalRows += 1;
		}

		int counter = 0;
		this.grid = new GameObject[this.columns, totalRows];

		foreach(CollectiblePart part in this.parts)
		{
			UISprite sprite = NGUITools.AddWidget<UISprite>(panel.gameObject);
			sprite.gameObject.AddComponent<UIButton>();
			sprite.gameObject.AddComponent<EquipmentButton>();
			sprite.gameObject.GetComponent<EquipmentButton>().part = part;
			sprite.gameObject.GetComponent<EquipmentButton>().sprite = sprite;
			sprite.gameObject.GetComponent<EquipmentButton>().lockedTexture = lockedTexture;
			sprite.gameObject.GetComponent<EquipmentButton>().unseenTexture = unseenTexture;
			sprite.gameObject.GetComponent<EquipmentButton>().c = c;
			sprite.gameObject.AddComponent<BoxCollider>();
			sprite.gameObject.AddComponent<UIButtonKeys>();

			// Copies the template button's colors so the generated cells look like it.
			UIButton btn = this.equipmentButton.GetComponent<UIButton>();
			UIButton btn2 = sprite.GetComponent<UIButton>();
			btn2.tweenTarget = sprite.gameObject;
			btn2.defaultColor = btn.defaultColor;
			btn2.hover = btn.hover;
			btn2.pressed = btn.pressed;
			btn2.disabledColor = btn.disabledColor;

			sprite.atlas = this.atlas;
			sprite.depth = 200;
			
			sprite.GetComponent<EquipmentButton>().descriptor = this.descriptor;
			sprite.GetComponent<EquipmentButton>().holder = this.holder;
			
			UIEventListener.Get(sprite.gameObject).onSelect += sprite.GetComponent<EquipmentButton>().SetLabels;
			
			// Cells are filled row by row, so only the last row can have empty cells, all at its
			// right end; part 5 with 4 columns lands in column 1, row 1.
			this.grid[counter % this.columns, counter / this.columns] = sprite.gameObject;
			counter ++;
		}

		for(int x = 0; x < this.columns; x ++)
		{
			for(int y = 0; y < totalRows; y ++)
			{
				if(this.grid[x, y] != null)
				{
					UIButtonKeys btn = this.grid[x, y].GetComponent<UIButtonKeys>();

					int xLeft = x - 1;
					int xRight = x + 1;
					int yUp = y - 1;
					int yDown = y + 1;
					
					// Neighbors wrap around on both axes, and the checks below redirect a wrap
					// that would land on an empty last-row cell. With 10 parts in 4 columns the
					// last row holds columns 0 and 1: from (2,0) up goes to row 1, from (2,1) down
					// goes to row 0, from (0,2) left scans back to column 1, and from (1,2) right
					// goes to column 0.
					if(xLeft < 0)
					{
						xLeft = this.columns - 1;
					}
					if(xRight >= this.columns)
					{
						xRight = 0;
					}
					if(yUp < 0)
					{
						yUp = totalRows - 1;
					}
					if(yDown >= totalRows)
					{
						yDown = 0;
					}

					if(yUp == totalRows - 1 && this.grid[x, yUp] == null)
					{
						yUp --;
					}
					
					if(yDown == totalRows - 1 && this.grid[x, yDown] == null)
					{
						yDown = 0;
					}

					if(y == totalRows - 1)
					{
						if(this.grid[xLeft, y] == null)
						{
							int z = columns - 1;
							while (this.grid[z, y] == null && z > 0) {
								z--;
							}
							xLeft = z;
						}

						if(this.grid[xRight, y] == null)
						{
							xRight = 0;
						}
					}

					btn.selectOnUp = this.grid[x, yUp].GetComponent<UIButtonKeys>();
					btn.selectOnDown = this.grid[x, yDown].GetComponent<UIButtonKeys>();
					btn.selectOnLeft = this.grid[xLeft, y].GetComponent<UIButtonKeys>();
					btn.selectOnRight = this.grid[xRight, y].GetComponent<UIButtonKeys>();


					UISprite sprite = this.grid[x, y].GetComponent<EquipmentButton>().sprite;
					sprite.SetAnchor(panel.transform);
					// ratio is the cell width as a fraction of the panel once the gaps are
					// removed: 4 columns with padding 0.05 give (1 - 0.15) / 4 = 0.2125. Vertical
					// sizes and gaps are scaled by the screen aspect divided by 4, and rows stack
					// downward from the top edge.
					float ratio = (1 - (padding) * (columns - 1)) / (columns);
					float ratioX = (float)Screen.width / (float)Screen.height / 4;
					sprite.leftAnchor.relative = x * ratio + x * padding;
					sprite.rightAnchor.relative = x * ratio + ratio + x * padding;
					sprite.topAnchor.relative = 1 - y * ratio * ratioX - y * padding * ratioX;
					sprite.bottomAnchor.relative = 1 - y * ratio * ratioX - ratio * ratioX - y * padding * ratioX;
					// SetSprite runs after the anchors are set, so the button records the laid-out
					// anchors as its pulse base.
					sprite.GetComponent<EquipmentButton>().SetSprite();

					// The first cell takes the initial keyboard selection.
					if(x == 0 && y == 0)
					{
						btn.startsSelected = true;
					}
				}
			}
		}
		UpdateCounts ();
	}

	void UpdateCounts () {
		if (grid == null) {
			UpdateCounts (0, 0, 0);
			return;
		}

		int total = 0;
		int unlocked = 0;
		int seen = 0;
		// Seen is counted only among unlocked cells, so it never exceeds unlocked.
		foreach (GameObject g in this.grid) {
			if (g != null) {
				EquipmentButton button = g.GetComponent<EquipmentButton>();
				total++;
				if (!button.IsLocked()) {
					unlocked++;
					if (button.IsSeen ()) {
						seen++;
					}
				}
			}
		}
		UpdateCounts (total, unlocked, seen);
	}

	void UpdateCounts(int total, int unlocked, int seen) {
		// When showID is set, the raw text keys are shown instead of translations.
		string amSeen = showID ? "{Menu_Equipment_Discovered}" : LocaleLib.Translator.Translate ("{Menu_Equipment_Discovered}");
		string amUnlocked = showID ? "{Menu_Equipment_Unlocked}" : LocaleLib.Translator.Translate ("{Menu_Equipment_Unlocked}");
		percentage.text = amSeen + seen + "/" + total + Environment.NewLine + amUnlocked + unlocked + "/" + total;
		UIFont bmFont = Translator.GetBMFont ();
		Font dynamicFont = Translator.GetDynamicFont ();
		// Uses the translator's bitmap font when one exists; otherwise it clears the bitmap font
		// and falls back to the translator's dynamic font.
		if (bmFont == null) {
			percentage.bitmapFont = null;
			percentage.trueTypeFont = dynamicFont;
		} else {
			percentage.bitmapFont = bmFont;
		}
	}
}
