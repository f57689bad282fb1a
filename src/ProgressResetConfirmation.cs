/*
 * Steps through a series of confirmation texts each time Countdown is called. When the last text
 * is passed, progress is reset and the menu is hidden. For example, with three texts the third
 * call resets.
 */
using UnityEngine;

public class ProgressResetConfirmation : MonoBehaviour {
	[SerializeField]
	private LabelTranslator textLabel;
	[SerializeField]
	private UIWidget rejectLabel;
	[SerializeField]
	private string[] confirmationTexts;

	private int count;
	/// <summary>
	/// The setter shows the text for the new index only while the index is within the array.
	/// </summary>
	private int Count {
		get { return count; }
		set {
			count = value;
			if (count < confirmationTexts.Length) {
				textLabel.Text = confirmationTexts [count];
			}
		}
	}

	#region Unity lifecycle
	/// <summary>
	/// Each time the object is enabled, it starts again from the first text.
	/// </summary>
	private void OnEnable () {
		Count = 0;
	}
	#endregion

	public void Countdown () {
		if (Count >= confirmationTexts.Length - 1) {
			SystemConfig.ResetProgress ();
			GetComponent <Menu> ().Hide ();
		} else {
			Count += 1;
			// Moves the selection to the reject option after each step.
			UICamera.selectedObject = rejectLabel.gameObject;
		}
	}
}
