/*
 * Drives one enemy entry in a menu. SetSprite chooses the locked or unlocked sprite and records
 * the sprite's anchors. SetLabels fills the shared name and description labels when the button is
 * selected. Update makes an unlocked enemy's sprite pulse until an unlock flag shows it has been
 * seen.
 */
using System;
using GameFlow.Unlocks;
using UnityEngine;

public class EnemyButton : MonoBehaviour
{
	public EnemyHolder holder;

	public EnemyHolder.SelectableEnemy enemy;

	public UISprite sprite;

	public Texture2D lockedTexture;

	public Texture2D unlockedTexture;

	public UILabel descriptor;

	public UILabel aname;

	public Color c;

	public Menu levelSelector;

	private float anchorUp;

	private float anchorDown;

	private float anchorLeft;

	private float anchorRight;

	private float anchorAmountUpDown;

	private float anchorAmountLeftRight;

	private bool isLocked = true;

	/// <summary>
	/// Starts equal to time, so the first Update checks the seen flag at once.
	/// </summary>
	private float timer = 1f;

	private float time = 1f;

	private bool seen;

	public void SetSprite(bool forceUnlock)
	{
		if (forceUnlock)
		{
			isLocked = false;
		}
		else
		{
			isLocked = holder.isLocked(enemy);
		}
		if (isLocked)
		{
			sprite.spriteName = lockedTexture.name;
		}
		else
		{
			sprite.spriteName = unlockedTexture.name;
		}
		anchorUp = sprite.topAnchor.relative;
		anchorDown = sprite.bottomAnchor.relative;
		anchorLeft = sprite.leftAnchor.relative;
		anchorRight = sprite.rightAnchor.relative;
		// The pulse size is a tenth of the sprite's height and width: top 0.9 and bottom 0.6 give
		// 0.03. Left minus right is negative, so the left and right terms below still push the
		// edges outward.
		anchorAmountUpDown = (anchorUp - anchorDown) / 10f;
		anchorAmountLeftRight = (anchorLeft - anchorRight) / 10f;
	}

	public void SetLabels(GameObject g, bool b)
	{
		if (b)
		{
			// Writes AchievementGrid's static field, not a field of this class.
			AchievementGrid.selectedPos = base.transform.position;
			SetLabels();
		}
	}

	private void SetLabels()
	{
		if (!(enemy != null) || !(descriptor != null))
		{
			return;
		}
		holder.SetEnemy(enemy, isLocked);
		LabelTranslator labelTranslator = descriptor.GetComponent<LabelTranslator>();
		if (labelTranslator == null)
		{
			labelTranslator = descriptor.gameObject.AddComponent<LabelTranslator>();
		}
		LabelTranslator labelTranslator2 = aname.GetComponent<LabelTranslator>();
		if (labelTranslator2 == null)
		{
			labelTranslator2 = aname.gameObject.AddComponent<LabelTranslator>();
		}
		// An unlocked entry is marked as seen and uses the stored colour. A locked one shows its
		// locked text in white.
		if (!isLocked)
		{
			SetSeen();
			descriptor.color = c;
			labelTranslator.Text = enemy.description;
			labelTranslator2.Text = enemy.name;
		}
		else
		{
			descriptor.color = Color.white;
			labelTranslator.Text = enemy.locked_description;
			labelTranslator2.Text = enemy.locked_name;
		}
	}

	private bool CheckIfSeen()
	{
		Unlock unlock = Unlock_System.GetUnlock(enemy.name + "SeenInMenu");
		if (unlock.unlock_value == 0)
		{
			return false;
		}
		return true;
	}

	private void SetSeen()
	{
		Unlock unlock = Unlock_System.GetUnlock(enemy.name + "SeenInMenu");
		if (unlock.unlock_value == 0)
		{
			// Writes only when the flag is unset, so selecting the enemy again does not sync
			// again.
			Unlock_System.SetUnlock(enemy.name + "SeenInMenu", 1, synch_to_steam: true);
		}
	}

	private void Update()
	{
		if (!isLocked && !seen)
		{
			timer += Time.deltaTime;
			// The flag is checked once every time seconds. While it is unset the timer wraps and
			// the pulse repeats.
			if (timer > time)
			{
				if (!CheckIfSeen())
				{
					timer -= time;
				}
				else
				{
					// Holding the timer at time makes the sine zero, so the sprite rests at its
					// recorded anchors.
					timer = time;
					seen = true;
				}
			}
			float progress = timer / time;
			sprite.topAnchor.relative = anchorUp + anchorAmountUpDown * Mathf.Sin((float)Math.PI * progress);
			sprite.bottomAnchor.relative = anchorDown - anchorAmountUpDown * Mathf.Sin((float)Math.PI * progress);
			sprite.leftAnchor.relative = anchorLeft - anchorAmountLeftRight * Mathf.Sin((float)Math.PI * progress);
			sprite.rightAnchor.relative = anchorRight + anchorAmountLeftRight * Mathf.Sin((float)Math.PI * progress);
		}
	}
}
