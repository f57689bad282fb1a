/*
 * Shows the extra level options only outside demo builds and links controller navigation from the
 * last demo option to either the first extra option or the back button.
 */
using UnityEngine;
using Multiplatform;

public class LevelSelection : MonoBehaviour
{
	#region editor
	[SerializeField] private UIFilledGrid grid;
	[SerializeField] private UIButtonKeys[] demoOptions;
	[SerializeField] private UIButtonKeys[] otherOptions;
	[SerializeField] private UIButtonKeys backButton;
	#endregion

	// Use this for initialization
	void OnEnable ()
	{
		// demo is true when the platform is not a demo.
		var demo = !(Platform.Current.IsDemo);
		if(demoOptions != null && demoOptions.Length > 0)
		{
			foreach(var go in otherOptions)
				go.gameObject.SetActive(demo);
			if(demo)
			{
				demoOptions[demoOptions.Length - 1].selectOnDown = otherOptions[0];
				backButton.selectOnUp = otherOptions[otherOptions.Length - 1];
			}
			else
			{
				demoOptions[demoOptions.Length - 1].selectOnDown = backButton;
				backButton.selectOnUp = demoOptions[demoOptions.Length - 1];
			}
		}
		grid.repositionNow = true;
	}
}
