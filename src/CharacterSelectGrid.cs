/*
 * Builds a selectable grid of character buttons inside a panel. Populate destroys the previous
 * buttons and creates one NGUI sprite button for each entry in characters. It lays the buttons out
 * with relative anchors and links keyboard or controller navigation between neighbours, wrapping
 * around the edges. Each button gets the shared labels, the holder and the locked texture, and its
 * onSelected is bound to ExecuteCallback, which runs the onCharacterSelected delegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelectGrid : MonoBehaviour
{
	public MenuCharacterHolder.SelectableCharacter[] characters;

	public int index;

	public GameObject characterButton;

	/// <summary>
	/// Indexed [column, row]. It starts empty, so the first Populate has nothing to destroy.
	/// </summary>
	public GameObject[,] grid = new GameObject[0, 0];

	public int columns;

	public float padding = 0.05f;

	public UIAtlas atlas;

	public UILabel descriptor;

	public UILabel aname;

	public float scrollingSpeed = 1f;

	[HideInInspector]
	public List<EventDelegate> onCharacterSelected = new List<EventDelegate>();

	public MenuCharacterHolder holder;

	public Transform panel;

	public UIWidget panelUI;

	private float originalAnchorTop;

	private float originalAnchorBottom;

	public static Vector3 selectedPos;

	public Camera camera;

	public Texture2D lockedTexture;

	/// <summary>
	/// Stays Color.clear until the first Populate copies the descriptor's colour, which is then
	/// handed to every button.
	/// </summary>
	private Color c;

	public void Populate()
	{
		if (c == Color.clear)
		{
			c = descriptor.color;
		}
		// A zero top anchor means the anchors are not saved yet. Later calls put the panel back to
		// the saved anchors before rebuilding.
		if (originalAnchorTop == 0f)
		{
			originalAnchorTop = panelUI.topAnchor.relative;
			originalAnchorBottom = panelUI.bottomAnchor.relative;
		}
		else
		{
			panelUI.topAnchor.relative = originalAnchorTop;
			panelUI.bottomAnchor.relative = originalAnchorBottom;
		}
		GameObject[,] oldGrid = grid;
		foreach (GameObject gameObject in oldGrid)
		{
			if ((bool)gameObject)
			{
				UnityEngine.Object.DestroyImmediate(gameObject);
			}
		}
		int count = characters.Length;
		// Rounds up, so 7 characters in 3 columns give 3 rows. The division needs columns to be at
		// least 1.
		int rows = count / columns;
		if (count % columns > 0)
		{
			rows++;
		}
		int slot = 0;
		grid = new GameObject[columns, rows];
		MenuCharacterHolder.SelectableCharacter[] characterList = characters;
		foreach (MenuCharacterHolder.SelectableCharacter selectableCharacter in characterList)
		{
			UISprite buttonSprite = NGUITools.AddWidget<UISprite>(panel.gameObject);
			buttonSprite.gameObject.AddComponent<UIButton>();
			buttonSprite.gameObject.AddComponent<CharacterButton>();
			buttonSprite.gameObject.GetComponent<CharacterButton>().character = selectableCharacter;
			buttonSprite.gameObject.GetComponent<CharacterButton>().sprite = buttonSprite;
			buttonSprite.gameObject.GetComponent<CharacterButton>().lockedTexture = lockedTexture;
			buttonSprite.gameObject.GetComponent<CharacterButton>().c = c;
			buttonSprite.gameObject.AddComponent<BoxCollider>();
			buttonSprite.gameObject.AddComponent<UIButtonKeys>();
			// The new button takes its normal, hover, pressed and disabled colours from the
			// template object's UIButton.
			UIButton templateButton = characterButton.GetComponent<UIButton>();
			UIButton newButton = buttonSprite.GetComponent<UIButton>();
			newButton.tweenTarget = buttonSprite.gameObject;
			newButton.defaultColor = templateButton.defaultColor;
			newButton.hover = templateButton.hover;
			newButton.pressed = templateButton.pressed;
			newButton.disabledColor = templateButton.disabledColor;
			buttonSprite.atlas = atlas;
			buttonSprite.depth = 200;
			buttonSprite.GetComponent<CharacterButton>().descriptor = descriptor;
			buttonSprite.GetComponent<CharacterButton>().aname = aname;
			buttonSprite.GetComponent<CharacterButton>().holder = holder;
			buttonSprite.GetComponent<CharacterButton>().onSelected = ExecuteCallback;
			UIEventListener.Get(buttonSprite.gameObject).onSelect += buttonSprite.GetComponent<CharacterButton>().SetLabels;
			UIEventListener.Get(buttonSprite.gameObject).onPress += buttonSprite.GetComponent<CharacterButton>().Play;
			// Fills row by row: with 3 columns, slot 4 lands at column 1, row 1.
			grid[slot % columns, slot / columns] = buttonSprite.gameObject;
			slot++;
		}
		for (int j = 0; j < columns; j++)
		{
			for (int k = 0; k < rows; k++)
			{
				// Only the last row can have empty cells, and those get no navigation or layout.
				if (!(grid[j, k] != null))
				{
					continue;
				}
				UIButtonKeys keys = grid[j, k].GetComponent<UIButtonKeys>();
				int left = j - 1;
				int right = j + 1;
				int up = k - 1;
				int down = k + 1;
				if (left < 0)
				{
					left = columns - 1;
				}
				if (right >= columns)
				{
					right = 0;
				}
				if (up < 0)
				{
					up = rows - 1;
				}
				if (down >= rows)
				{
					down = 0;
				}
				// Moving up into an empty cell of a partial last row goes to the row above it
				// instead.
				if (up == rows - 1 && grid[j, up] == null)
				{
					up--;
				}
				if (down == rows - 1 && grid[j, down] == null)
				{
					down = 0;
				}
				// In a partial last row, left wraps to the rightmost filled cell and right wraps
				// back to column 0.
				if (k == rows - 1)
				{
					if (grid[left, k] == null)
					{
						int lastFilled = columns - 1;
						while (grid[lastFilled, k] == null && lastFilled > 0)
						{
							lastFilled--;
						}
						left = lastFilled;
					}
					if (grid[right, k] == null)
					{
						right = 0;
					}
				}
				keys.selectOnUp = grid[j, up].GetComponent<UIButtonKeys>();
				keys.selectOnDown = grid[j, down].GetComponent<UIButtonKeys>();
				keys.selectOnLeft = grid[left, k].GetComponent<UIButtonKeys>();
				keys.selectOnRight = grid[right, k].GetComponent<UIButtonKeys>();
				UISprite sprite = grid[j, k].GetComponent<CharacterButton>().sprite;
				sprite.SetAnchor(panel.transform);
				// The cells share the width left after the padding gaps. With 3 columns and
				// padding 0.05 each cell is (1 - 0.1) / 3 = 0.3 wide, so column 1 spans 0.35 to
				// 0.65.
				float cellSize = (1f - padding * (float)(columns - 1)) / (float)columns;
				// Heights are scaled by half the screen aspect ratio. At 1920x1080 this is about
				// 0.889, so row 1's top anchor is about 1 - 0.311 = 0.689.
				float aspect = (float)Screen.width / (float)Screen.height / 2f;
				sprite.leftAnchor.relative = (float)j * cellSize + (float)j * padding;
				sprite.rightAnchor.relative = (float)j * cellSize + cellSize + (float)j * padding;
				sprite.topAnchor.relative = 1f - (float)k * cellSize * aspect - (float)k * padding * aspect;
				sprite.bottomAnchor.relative = 1f - (float)k * cellSize * aspect - cellSize * aspect - (float)k * padding * aspect;
				sprite.GetComponent<CharacterButton>().SetSprite();
				// The top-left button gets focus first.
				if (j == 0 && k == 0)
				{
					keys.startsSelected = true;
				}
			}
		}
	}

	public void ExecuteCallback()
	{
		foreach (EventDelegate item in onCharacterSelected)
		{
			// Turns the target's GameObject and component back on before calling Execute, so the
			// call reaches it even if it was hidden.
			if (!item.target.gameObject.activeSelf)
			{
				item.target.gameObject.SetActive(true);
			}
			if (!item.isEnabled)
			{
				item.target.enabled = true;
			}
			item.Execute();
		}
	}
}
