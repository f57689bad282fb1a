/*
 * Builds a selectable grid of enemy buttons on an NGUI panel and keeps the selected button in
 * view. Populate destroys any previous buttons and creates one sprite button per enemy. Each
 * button gets an EnemyButton carrying the enemy data, labels and holder, and its SetLabels runs on
 * selection. Populate then links arrow-key navigation with wraparound, lays the cells out by
 * relative anchors, and writes the unlocked-over-total count. Update scrolls the panel by shifting
 * its anchors whenever the selected object leaves the band recorded from the panel's original
 * anchors.
 */
using LocaleLib;
using System;
using UnityEngine;

public class EnemySelectGrid : MonoBehaviour
{
	public EnemyHolder.SelectableEnemy[] enemies;

	/// <summary>
	/// Cells are indexed [column, row]. The grid starts empty, so the first Populate has nothing to
	/// destroy.
	/// </summary>
	public GameObject[,] grid = new GameObject[0, 0];

	public int index;

	public GameObject enemyButton;

	public int columns;

	public UIAtlas atlas;

	public UILabel descriptor;

	public UILabel aname;

	public EnemyHolder holder;

	public float padding = 0.05f;

	public Transform panel;

	public UIWidget panelUI;

	/// <summary>
	/// Panel anchors captured on the first Populate, with 0 meaning not yet captured. They also
	/// bound the band that Update keeps the selection inside.
	/// </summary>
	private float originalAnchorTop;

	private float originalAnchorBottom;

	public static Vector3 selectedPos;

	public Camera camera;

	public UILabel percentage;

	public float scrollingSpeed = 1f;

	public Texture2D lockedTexture;

	/// <summary>
	/// Descriptor label colour, captured once and handed to each EnemyButton.
	/// </summary>
	private Color c;

	private static bool displayAll;

	private void Update()
	{
		if ((bool)UICamera.selectedObject)
		{
			Vector3 screenPoint = camera.WorldToScreenPoint(UICamera.selectedObject.transform.position);
			// Selection height as a fraction of the screen, comparable with the relative anchors;
			// for example, y 540 on a 600 pixel screen gives 0.9.
			float relativeHeight = screenPoint.y / (float)Screen.height;
			// Above the band, lowering both anchors moves the panel and the selection down each
			// frame until the selection is back inside; the branch below mirrors this.
			if (relativeHeight > originalAnchorTop)
			{
				panelUI.topAnchor.relative -= Time.deltaTime * scrollingSpeed;
				panelUI.bottomAnchor.relative -= Time.deltaTime * scrollingSpeed;
			}
			if (relativeHeight < originalAnchorBottom)
			{
				panelUI.topAnchor.relative += Time.deltaTime * scrollingSpeed;
				panelUI.bottomAnchor.relative += Time.deltaTime * scrollingSpeed;
			}
		}
	}

	public static bool DisplayAll
	{
		get
		{
			return displayAll;
		}
		set
		{
			if (value != displayAll)
			{
				displayAll = value;
			}
		}
	}

	public void Populate()
	{
		if (c == Color.clear)
		{
			c = descriptor.color;
		}
		// Later calls restore the captured anchors, undoing any scrolling from the previous grid.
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
		int oldWidth = oldGrid.GetLength(0);
		int oldHeight = oldGrid.GetLength(1);
		for (int x = 0; x < oldWidth; x++)
		{
			for (int y = 0; y < oldHeight; y++)
			{
				GameObject cell = oldGrid[x, y];
				if (cell != null)
				{
					// Destroyed immediately so the old buttons are gone before new widgets are
					// added to the same panel.
					UnityEngine.Object.DestroyImmediate(cell);
				}
			}
		}
		int enemyCount = enemies.Length;
		// Rows round up: for example, 7 enemies in 3 columns give 2 full rows plus 1 partial row,
		// so 3.
		int rows = enemyCount / columns;
		if (enemyCount % columns > 0)
		{
			rows++;
		}
		int placed = 0;
		grid = new GameObject[columns, rows];
		EnemyHolder.SelectableEnemy[] allEnemies = enemies;
		foreach (EnemyHolder.SelectableEnemy enemy in allEnemies)
		{
			UISprite enemySprite = NGUITools.AddWidget<UISprite>(panel.gameObject);
			enemySprite.gameObject.AddComponent<UIButton>();
			enemySprite.gameObject.AddComponent<EnemyButton>();
			enemySprite.gameObject.GetComponent<EnemyButton>().enemy = enemy;
			enemySprite.gameObject.GetComponent<EnemyButton>().sprite = enemySprite;
			enemySprite.gameObject.GetComponent<EnemyButton>().lockedTexture = lockedTexture;
			enemySprite.gameObject.GetComponent<EnemyButton>().unlockedTexture = enemy.texture;
			enemySprite.gameObject.GetComponent<EnemyButton>().c = c;
			enemySprite.gameObject.AddComponent<BoxCollider>();
			enemySprite.gameObject.AddComponent<UIButtonKeys>();
			UIButton templateButton = enemyButton.GetComponent<UIButton>();
			UIButton uiButton = enemySprite.GetComponent<UIButton>();
			uiButton.tweenTarget = enemySprite.gameObject;
			uiButton.defaultColor = templateButton.defaultColor;
			uiButton.hover = templateButton.hover;
			uiButton.pressed = templateButton.pressed;
			uiButton.disabledColor = templateButton.disabledColor;
			enemySprite.atlas = atlas;
			enemySprite.depth = 200;
			enemySprite.GetComponent<EnemyButton>().descriptor = descriptor;
			enemySprite.GetComponent<EnemyButton>().aname = aname;
			enemySprite.GetComponent<EnemyButton>().holder = holder;
			UIEventListener.Get(enemySprite.gameObject).onSelect += enemySprite.GetComponent<EnemyButton>().SetLabels;
			// Cells fill row by row: with 3 columns the fifth enemy (placed 4) lands at [1, 1],
			// and the trailing cells of the last row stay null.
			grid[placed % columns, placed / columns] = enemySprite.gameObject;
			placed++;
		}
		int unlockedCount = 0;
		int totalCount = 0;
		int lastColumn;
		int column = 0;
		while (column < columns)
		{
			for (int row = 0; row < rows; row++)
			{
				if (!(grid[column, row] != null))
				{
					continue;
				}
				UIButtonKeys keys = grid[column, row].GetComponent<UIButtonKeys>();
				int left = column - 1;
				int right = column + 1;
				int up = row - 1;
				int down = row + 1;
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
				// Wrapping up into an empty cell of the last row steps back one row instead of
				// landing on the empty cell.
				if (up == rows - 1 && grid[column, up] == null)
				{
					up--;
				}
				// Wrapping down into an empty last-row cell jumps to the top row.
				if (down == rows - 1 && grid[column, down] == null)
				{
					down = 0;
				}
				// In the partial last row, left wraps to its rightmost filled cell and right wraps
				// to column 0. For example, with 7 enemies in 3 columns the lone cell at [0, 2]
				// links left and right to itself.
				if (row == rows - 1)
				{
					if (grid[left, row] == null)
					{
						lastColumn = columns - 1;
						while (grid[lastColumn, row] == null && lastColumn > 0)
						{
							lastColumn--;
						}
						left = lastColumn;
					}
					if (grid[right, row] == null)
					{
						right = 0;
					}
				}
				keys.selectOnUp = grid[column, up].GetComponent<UIButtonKeys>();
				keys.selectOnDown = grid[column, down].GetComponent<UIButtonKeys>();
				keys.selectOnLeft = grid[left, row].GetComponent<UIButtonKeys>();
				keys.selectOnRight = grid[right, row].GetComponent<UIButtonKeys>();
				EnemyButton button = grid[column, row].GetComponent<EnemyButton>();
				UISprite sprite = button.sprite;
				// The button object takes the name of the enemy's last unlock entry.
				sprite.gameObject.name = button.enemy.unlocks[button.enemy.unlocks.Length - 1];
				sprite.SetAnchor(panel.transform);
				// Horizontal values are fractions of the panel, and vertical ones are multiplied
				// by the screen aspect. With padding 0.05 and 3 columns a cell is 0.3 wide, so
				// column 1 spans 0.35 to 0.65; at aspect 1.6, row 0 spans 1 down to 0.52.
				float cellSize = (1f - padding * (float)(columns - 1)) / (float)columns;
				float aspect = (float)Screen.width / (float)Screen.height;
				sprite.leftAnchor.relative = (float)column * cellSize + (float)column * padding;
				sprite.rightAnchor.relative = (float)column * cellSize + cellSize + (float)column * padding;
				sprite.topAnchor.relative = 1f - (float)row * cellSize * aspect - (float)row * padding * aspect;
				sprite.bottomAnchor.relative = 1f - (float)row * cellSize * aspect - cellSize * aspect - (float)row * padding * aspect;
				AttachDefeatsLabel(button);
				// Only the top-left button starts selected.
				if (column == 0 && row == 0)
				{
					keys.startsSelected = true;
				}
				sprite.GetComponent<EnemyButton>().SetSprite(DisplayAll);
				if (!holder.isLocked(grid[column, row].GetComponent<EnemyButton>().enemy))
				{
					unlockedCount++;
				}
				totalCount++;
			}
			column++;
		}
		// Shown as unlocked/total, for example 5/7.
		percentage.text = unlockedCount + "/" + totalCount;
	}

	/// <summary>
	/// Adds a number on the lower half of the button showing the smallest unlock_value among the
	/// enemy's unlocks; for example, values 3 and 5 show 3. No label is added when that minimum is
	/// 1 or less. The font comes from the current language: dynamic if present, otherwise bitmap.
	/// </summary>
	private void AttachDefeatsLabel(EnemyButton enemyButton)
	{
		int minDefeats = int.MaxValue;
		string[] unlocks = enemyButton.enemy.unlocks;
		foreach (string nameOfUnlock in unlocks)
		{
			int unlock_value = GameFlow.Unlocks.Unlock_System.GetUnlock(nameOfUnlock).unlock_value;
			if (unlock_value < minDefeats)
			{
				minDefeats = unlock_value;
			}
		}
		if (minDefeats <= 1)
		{
			return;
		}
		UISprite sprite = enemyButton.sprite;
		UILabel label = NGUITools.AddWidget<UILabel>(sprite.gameObject);
		label.SetAnchor(sprite.transform);
		label.topAnchor.relative = 0.5f;
		label.bottomAnchor.relative = 0f;
		label.leftAnchor.relative = 0f;
		label.rightAnchor.relative = 1f;
		label.UpdateAnchors();
		label.text = minDefeats.ToString();
		label.depth = sprite.depth + 1;
		label.effectStyle = UILabel.Effect.Outline;
		label.applyGradient = false;
		label.pivot = UIWidget.Pivot.BottomRight;
		if (Translator.CurrentLanguageConfig.DynamicFont != null)
		{
			label.trueTypeFont = Translator.CurrentLanguageConfig.DynamicFont;
		}
		else
		{
			label.bitmapFont = Translator.CurrentLanguageConfig.BitMapFont;
		}
	}
}
