/*
 * Fills the upgrades panel for one collectible part: one UpgradeButton per upgrade with the rest
 * hidden, and the scuttle button only when the part can be scuttled. It then links controller
 * navigation up and down through the visible buttons, wrapping around through the scuttle button
 * when it is present.
 */
using UnityEngine;

public class UpgradesDisplay : MonoBehaviour
{
	public UpgradeButton[] buttons;
	public ScuttleButton scuttleButton;
	private bool scuttleAllowed;
	public void SetUpgrades(CollectiblePart part)
	{
		// Buttons are matched to upgrades by index, so there must be at least as many buttons as
		// the part has upgrades.
		for(int i = 0; i < part.upgradeManager.Upgrades.Length; i++)
		{
			buttons[i].gameObject.SetActive(true);
			buttons[i].Upgrade = part.upgradeManager.Upgrades[i];
		}

		for(int i = part.upgradeManager.Upgrades.Length; i < buttons.Length; i++)
		{
			buttons[i].gameObject.SetActive(false);
		}

		scuttleAllowed = part.CanBeScuttled;
		if(scuttleAllowed)
		{
			scuttleButton.Part = part;
			scuttleButton.gameObject.SetActive(true);
		}
		else
		{
			scuttleButton.gameObject.SetActive(false);
		}

		ConfigureNavigation();
	}

	private void ConfigureNavigation()
	{
		int lastIndex = buttons.Length - 1;
		for(int i = 0; i < buttons.Length; i++)
		{
			if(buttons[i].gameObject.activeSelf)
			{
				if(i != 0)
				{
					var current = buttons[i].GetComponent<UIButtonKeys>();
					var previous = buttons[i - 1].GetComponent<UIButtonKeys>();
					current.selectOnUp = previous;
					previous.selectOnDown = current;
				}
			}
			else
			{
				// Active buttons form a prefix, so the first hidden one ends the list: with 3
				// upgrades and 4 buttons lastIndex becomes 2, and with none it becomes -1.
				lastIndex = i - 1;
				break;
			}
		}

		if(lastIndex < 0)
		{
			// No upgrades at all
			if(scuttleAllowed) // This should always be true unless a silly context uses this...
				SetScuttleAloneNavigation();
		}
		else
		{
			var first = buttons[0].GetComponent<UIButtonKeys>();
			var last = buttons[lastIndex].GetComponent<UIButtonKeys>();
			if(scuttleAllowed)
				SetScuttleNavigation(first, last);
			else
				SetNonScuttleNavigation(first, last);
		}
	}

	private void SetScuttleAloneNavigation()
	{
		this.scuttleButton.button.selectOnUp = null;
		this.scuttleButton.button.selectOnDown = null;
		this.scuttleButton.button.startsSelected = true;
	}

	private void SetScuttleNavigation(UIButtonKeys first, UIButtonKeys last)
	{
		first.selectOnUp = this.scuttleButton.button;
		last.selectOnDown = this.scuttleButton.button;
		this.scuttleButton.button.startsSelected = false;
		this.scuttleButton.button.selectOnUp = last;
		this.scuttleButton.button.selectOnDown = first;
	}

	private void SetNonScuttleNavigation(UIButtonKeys first, UIButtonKeys last)
	{
		// A lone button gets no up or down links instead of linking to itself.
		if(first == last) // Singleton
		{
			first.selectOnUp = null;
			last.selectOnDown = null;
		} 
		else
		{
			first.selectOnUp = last;
			last.selectOnDown = first;
		}
	}
}
