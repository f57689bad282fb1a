/*
 * Hides the entry at startup and reroutes its neighbours' keyboard navigation past it. Any
 * neighbour link that pointed at this entry now points where this entry pointed in that same
 * direction.
 */
using UnityEngine;

public class PlayerMenuEntry : MonoBehaviour {
	[SerializeField]
	private float timeRequired = 10f;
	private float timeDisplayed;

	[SerializeField]
	private UILabel nameLabel;
	private UITexture picWidget;
	private Texture2D picTexture;

	#region Unity lifecycle
	private void Start () {
		gameObject.SetActive (false);

		UIButtonKeys keys = GetComponent <UIButtonKeys> ();
		BypassTarget (keys.selectOnUp, keys);
		BypassTarget (keys.selectOnDown, keys);
		BypassTarget (keys.selectOnLeft, keys);
		BypassTarget (keys.selectOnRight, keys);
	}

	/// <summary>
	/// Example: if a neighbour's selectOnDown is this entry, it becomes this entry's selectOnDown.
	/// A null neighbour is skipped.
	/// </summary>
	private void BypassTarget (UIButtonKeys keys, UIButtonKeys toBypass) {
		if (!keys) {
			return;
		}

		if (keys.selectOnUp == toBypass) {
			keys.selectOnUp = toBypass.selectOnUp;
		}
		if (keys.selectOnDown == toBypass) {
			keys.selectOnDown = toBypass.selectOnDown;
		}
		if (keys.selectOnLeft == toBypass) {
			keys.selectOnLeft = toBypass.selectOnLeft;
		}
		if (keys.selectOnRight == toBypass) {
			keys.selectOnRight = toBypass.selectOnRight;
		}
	}
	#endregion

	public void Used () {
	}
}
