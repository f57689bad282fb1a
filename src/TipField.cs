/*
 * A label that shows a tip behind a translated prefix and replaces it every updateTime seconds,
 * staying blank for refreshPause seconds between tips. The text goes through a LabelTranslator,
 * which is added on demand, so the "{Tip_Prefix}" token gets translated.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Custom/Tip Field")]
public class TipField : UILabel
{
	[Range(1, 100)]
	public float updateTime = 5;

	[Range(0, 100)]
	public float refreshPause = 0.5f;
	
	private LabelTranslator LabelTranslator
	{
		get
		{
			var translator =
				GetComponent<LabelTranslator>();
			
			if (translator == null)
			{
				translator =
					gameObject.AddComponent<LabelTranslator>();
			}
			
			return translator;
		}
	}
	
	#region Refresh Tip
	
	private string GetTipLine()
	{
		return
			"{Tip_Prefix} " +
			TipSystem.GetTip();
	}
	
	protected override void OnInit()
	{
		base.OnInit();

		LabelTranslator.Text = GetTipLine();
		// The loop keeps running until the object is deactivated or destroyed.
		StartCoroutine(RefreshTip());
	}

	private IEnumerator RefreshTip()
	{
		while (true)
		{
			yield return new WaitForSeconds(updateTime);
			
			LabelTranslator.Text = string.Empty;
			yield return new WaitForSeconds(refreshPause);
			LabelTranslator.Text = GetTipLine();
		}
	}
	
	#endregion
}
