/*
 * Lets the player scrap a collectible part from an upgrade menu and shows, as hearts, how much
 * health scrapping it gives back. Assigning a part resets the button's state, and Update then
 * polls the part's ScrapHealth and rebuilds the heart row whenever it changes. After Scuttle has
 * run, Update hides the parent menu once, while it is the current menu, and closes the explanation
 * panel.
 */
using System;
using UnityEngine;
using Audio;

public class ScuttleButton : MonoBehaviour
{
	public Menu parentMenu;
	public UIButtonKeys button;
	private CollectiblePart part;
	public CollectiblePart Part
	{
		get
		{
			return part;
		}
		set
		{
			// Assigning a non-null part clears the scuttled and hidden flags and the cached
			// health, so the button can be reused for another part; assigning null leaves them as
			// they are.
			part = value;
			if (part)
			{
				scuttled = false;
				parentMenuHidden = false;
				knownHealth = 0;
			}
		}
	}

	public UIFilledGrid healthGrid;
	public GameObject heartPrefab;
	private int knownHealth;
	public int paddingHearts = 5;

	private bool scuttled;
	private bool parentMenuHidden;
	[SerializeField] private LabelTranslator explanationLabel;
	public void Scuttle()
	{
		if(Part == null)
			throw new InvalidOperationException("No part set for scuttling");
		Part.Scuttle ();
		scuttled = true;
		Part = null;
		MainAudioController.PlaySound (SoundType.ScrapPart);
	}

	public void DisplayExplanation()
	{
		explanationLabel.transform.parent.gameObject.SetActive(true);
	}

	public void HideExplanation()
	{
		explanationLabel.transform.parent.gameObject.SetActive (false);
	}

	private void Update ()
	{
		if (parentMenu != null) {
			if (!parentMenuHidden && scuttled && parentMenu.CurrentMenu) {
				parentMenu.Hide ();
				parentMenuHidden = true;
				HideExplanation ();
			} else if (!scuttled && Part) {
				int health = part.ScrapHealth;
				if (knownHealth != health) {
					knownHealth = health;
					RefreshHealthRecovered ();
				}
			}
		}
	}

	private void RefreshHealthRecovered()
	{
		// Clean up leftovers 
		foreach (Transform child in healthGrid.transform) 
		{
			var widget = child.GetComponent<UIWidget>();
			widget.SetAnchor(null);
			Destroy(child.gameObject);
		}

		// Instantiate new buckets
		// First fill the hearts
		int fullIcons = knownHealth / 2;
		bool isHalf = knownHealth % 2 != 0;
		int emptyBuckets = paddingHearts - fullIcons;
		if(isHalf) emptyBuckets--;

		// Fullfill
		for(int i = 0; i < fullIcons; i++)
		{
			var name = string.Format("Heart{0:00}", i);
			var depth = healthGrid.depth + paddingHearts - i;
			CreateIcon(name, depth);
		}
		
		// Half heart
		if(isHalf)
		{
			var name = string.Format("Heart{0:00}_Half", fullIcons);
			var depth = healthGrid.depth + paddingHearts - fullIcons;
			var half = CreateIcon(name, depth);
			half.GetComponent<UISprite>().fillAmount = 0.5f;
		}

		// Then the remaining empty ones
		for(int i = paddingHearts - emptyBuckets; i < paddingHearts; i++)
		{
			var name = string.Format("Heart{0:00}_Fill", i);
			var depth = healthGrid.depth + paddingHearts - i;
			var heart = CreateIcon(name, depth);
			heart.enabled = false;
		}

		// update now!
		healthGrid.repositionNow = true;
	}
		
	private UIWidget CreateIcon(string name, int depth)
	{
		var obj = NGUITools.AddChild(healthGrid.gameObject, heartPrefab);
		obj.name = name;
		var widget = obj.GetComponent<UIWidget>();
		widget.depth = depth;
		widget.SetAnchor(healthGrid.transform);
		var sprite = widget.GetComponent<UISprite>();
		// Each icon is an inverted filled sprite, full by default; the half heart then sets its
		// fill to 0.5.
		sprite.type = UISprite.Type.Filled;
		sprite.invert = true;
		sprite.fillAmount = 1.0f;
		return widget;
	}
}
