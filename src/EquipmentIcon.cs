/*
 * Slot icon for one equipped part. SetPart shows the part's sprite or the default one, and
 * OnSelected puts the part's descriptor into the description label. DisplayUpgrades opens the
 * upgrades menu or plays a refusal sound.
 */
using UnityEngine;

public class EquipmentIcon : MonoBehaviour
{
	private UIAtlas defaultAtlas;
	private string defaultSprite;
	
	public UpgradesDisplay upgradesDisplay;
	public CollectiblePart part;
	public EquipmentSlot slot;
	public UISprite icon;
	private UIWidget partPanel;
	public UILabel descriptionLabel;

	private LabelTranslator DescriptionSubs
	{
		// Adds a LabelTranslator to the label on first use if it has none.
		get
		{
			var subs = this.descriptionLabel.GetComponent<LabelTranslator>();
			if(subs == null)
			{
				subs = this.descriptionLabel.gameObject.AddComponent<LabelTranslator>();
			}
			return subs;
		}
	}

	public void SetPart(CollectiblePart part)
	{
		this.part = part;

		if(this.part != null)
		{
			this.SetIcon(this.part.indicatorTexture.name);
		}
		else
		{
			this.RemoveIcon();
		}
	}

	public void RemoveIcon()
	{
		this.icon.atlas = this.defaultAtlas;
		this.icon.spriteName = this.defaultSprite;
	}

	public void SetIcon(UIAtlas atlas, string spriteName)
	{
		// The first sprite change saves the icon's starting atlas and sprite, which RemoveIcon
		// restores.
		if(this.defaultAtlas == null && this.defaultSprite == null)
		{
			this.defaultAtlas = this.icon.atlas;
			this.defaultSprite = this.icon.spriteName;
		}

		this.icon.atlas = atlas;
		this.icon.spriteName = spriteName;
	}

	public void SetIcon(string spriteName)
	{
		this.SetIcon(this.icon.atlas, spriteName);
	}

	void Awake()
	{	
		this.partPanel = GetComponent<UIWidget>();
	}

	public void OnSelected()
	{
		if(this.part != null)
		{
			DescriptionSubs.Text = this.part.descriptor;
		}
		else
		{
			DescriptionSubs.Text = string.Empty;
		}
	}

	public void OnUnselected()
	{
	}

	public void DisplayUpgrades()
	{
		// Opens only for a part that has upgrades or can be scuttled.
		if(this.part != null && (this.part.upgradeManager.Upgrades.Length > 0 || this.part.CanBeScuttled))
		{
			upgradesDisplay.SetUpgrades(this.part);
			upgradesDisplay.gameObject.SetActive(true);
			upgradesDisplay.GetComponent<Menu>().Show();
		}
		else
		{
			MainAudioController.PlaySound(Audio.SoundType.CantLevelUp);
		}
	}
}
