/*
 * Displays one upgrade in the upgrades menu: its translated name and description, an on/off icon
 * pair driven by whether it is acquired, and a row of cost buckets. Setting Upgrade shows and
 * fills the button, or hides it for null. Update polls the player's bucket count and rebuilds the
 * cost row when it changes. Acquire spends buckets to mark the upgrade acquired, and Discard
 * clears it.
 */
using Multiplatform;
using UnityEngine;
using Audio;

public class UpgradeButton : MonoBehaviour
{
	#region editor
	public UIToggle iconToggle;
	private string defaultIconOn;
	private string upgradeIconOn;
	private string defaultIconOff;
	private string upgradeIconOff;
	public UISprite iconOff;
	public UISprite iconOn;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UIFilledGrid costGrid;
	public GameObject bucketPrefab;
	public UnityEngine.Color acquiredColour = UnityEngine.Color.green;
	public UnityEngine.Color onBudgetColour = UnityEngine.Color.gray;
	public UnityEngine.Color overBudgetColour = UnityEngine.Color.white;
	#endregion

	private UpgradeInfo upgrade;
	public UpgradeInfo Upgrade
	{
		get
		{
			return upgrade;
		}
		set
		{
			upgrade = value;
			if(upgrade == null)
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
				SetValues();
			}
		}
	}

	private LabelTranslator NameSubs
	{
		get
		{
			// Looks up the LabelTranslator on each read and adds one only when the label has none.
			var label = nameLabel.GetComponent<LabelTranslator>();
			if(label == null)
			{
				label = nameLabel.gameObject.AddComponent<LabelTranslator>();
			}
			return label;
		}
	}

	private LabelTranslator DescriptionSubs
	{
		get
		{
			var label = descriptionLabel.GetComponent<LabelTranslator>();
			if(label == null)
			{
				label = descriptionLabel.gameObject.AddComponent<LabelTranslator>();
			}
			return label;
		}
	}

	// Use this for initialization
	private void Awake()
	{
		GetDefaultIcons();
	}

	private int knownXP;
	private void Update()
	{
		if(Level_Controller.player && Level_Controller.player.playerXP.Buckets != knownXP)
		{
			RefreshCost();
		}
	}
		
	private void GetDefaultIcons()
	{
		// Only the first call records the names, so the inspector sprites stay the defaults after
		// upgrade icons replace them; Awake and SetValues both call this, and whichever runs first
		// records them.
		if(defaultIconOn == null) defaultIconOn = iconOn.spriteName;
		if(defaultIconOff == null) defaultIconOff = iconOff.spriteName;
	}

	private void SetValues()
	{
		NameSubs.Text = upgrade.Name;
		DescriptionSubs.Text = upgrade.Description;
		RefreshCost();

		GetDefaultIcons();
		// An upgrade without an icon gets an empty name, and SetIcons then falls back to the
		// default sprite.
		upgradeIconOn = upgrade.Icon != null?upgrade.Icon.name:string.Empty;
		upgradeIconOff = upgrade.IconUnacquired != null?upgrade.IconUnacquired.name:string.Empty;
		iconToggle.value = upgrade.Acquired;

		SetIcons();
	}

	private void SetIcons()
	{
		iconOn.spriteName = string.IsNullOrEmpty(upgradeIconOn)?defaultIconOn:upgradeIconOn;
		iconOff.spriteName = string.IsNullOrEmpty(upgradeIconOff)?defaultIconOff:upgradeIconOff;
	}

	public void Acquire()
	{
		// Refused with the CantLevelUp sound when the player has fewer buckets than the cost or
		// already owns the upgrade.
		if(!upgrade.Acquired)
		{
			var player = Level_Controller.player;
			if(player.playerXP.Buckets < upgrade.Cost)
			{
				MainAudioController.PlaySound(SoundType.CantLevelUp);
				return;
			}
			
			MainAudioController.PlaySound(SoundType.LevelUp);
			player.SpendBuckets(upgrade.Cost);
			upgrade.Acquired = true;

			iconToggle.value = true;
		}
		else
		{
			MainAudioController.PlaySound(SoundType.CantLevelUp);
		}
	}

	public void Discard()
	{
		if(upgrade.Acquired) {
			upgrade.Acquired = false;
			iconToggle.value = false;
		}
	}

	private void RefreshCost()
	{
		// Cached so that Update rebuilds the row only when the bucket count changes.
		knownXP = Level_Controller.player.playerXP.Buckets;
		
		// Clean up leftovers 
		foreach (UnityEngine.Transform child in costGrid.transform) 
		{
			var widget = child.GetComponent<UIWidget>();
			widget.SetAnchor(null);
			UnityEngine.GameObject.Destroy(child.gameObject);
		}

		// Instantiate new buckets
		for(int i = 0; i < upgrade.Cost; i++)
		{
			var obj = NGUITools.AddChild(costGrid.gameObject, bucketPrefab);
			obj.name = string.Format("Bucket{0:00}", i);
			var widget = obj.GetComponent<UIWidget>();
			widget.depth = costGrid.depth + upgrade.Cost - i;
			widget.SetAnchor(costGrid.transform);
			if(upgrade.Acquired)
			{
				widget.color = acquiredColour;
			}
			else if(i < knownXP)
			{
				widget.color = onBudgetColour;
			}
			else
			{
				widget.color = overBudgetColour;
			}
		}

		// Complete with empty buckets
		for(int i = upgrade.Cost; i < 4 /* Max cost*/; i++)
		{
			var obj = NGUITools.AddChild(costGrid.gameObject, bucketPrefab);
			obj.name = string.Format("FillBucket{0:00}", i);
			var widget = obj.GetComponent<UIWidget>();
			widget.depth = costGrid.depth + upgrade.Cost - i;
			widget.SetAnchor(costGrid.transform);
			widget.enabled = false;
		}

		// update now!
		costGrid.repositionNow = true;
	}
}
