/*
 * Shows a translated text as a new UILabel on the shared GUI panel, fades it along alphaCurve over
 * Duration, then removes it. The label gets a LabelTranslator holding text, size as its font size,
 * depth 19, and a rect half the screen wide and a quarter of it high.
 */
using UnityEngine;
using System.Collections;
using Camera_GUI.GUI.HUD;
using Sequences;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Show Text")]
public class ShowText : FixedTimeEventBehaviour {
	public string text;
	private UILabel nameSprite;
	private float timer;

	public AnimationCurve alphaCurve;
	public int size = 64;

	public override bool RunIfSkipping{
		get { return true; }
	}
	protected override void Execute()
	{
		nameSprite = NGUITools.AddWidget<UILabel>(GUI_NGUI_Manager._instance.panel.gameObject);
		nameSprite.name = "_Text";
		LabelTranslator translator = nameSprite.gameObject.AddComponent<LabelTranslator>();
		translator.Text = text;
		nameSprite.alpha = 0;
        nameSprite.depth = 19;
		nameSprite.fontSize = size;
	
		// Screen.height/4 is integer division: a 1920x1080 screen gives a height of 270 and a
		// width of 960, so SetRect receives (-480, -405, 960, 270).
		float height = Screen.height/4;
        	float width = (float)Screen.width/2;
		
		nameSprite.SetRect(
            -width / 2.0f, 
            -Screen.height / 2 + height / 2.0f, 
            width, 
            height);
        nameSprite.width = Mathf.FloorToInt(width);
        nameSprite.height = Mathf.FloorToInt(height);
		StartCoroutine(Execution());
	}
	
	IEnumerator Execution()
	{
		while(timer<Duration){
			timer += Time.deltaTime;
			nameSprite.alpha = alphaCurve.Evaluate(timer/Duration);
			yield return null;
		}
		GUI_NGUI_Manager._instance.panel.RemoveWidget(nameSprite);
		Complete(TerminationState.Success);
	}
	
	protected override void DoSkip()
	{
		// Skip zeroes the alpha, removes the label from the panel, stops the fade coroutine and
		// completes.
		nameSprite.alpha = 0;
		GUI_NGUI_Manager._instance.panel.RemoveWidget(nameSprite);
		StopAllCoroutines();
		Complete(Sequences.TerminationState.Success);
	}
	
	protected override void DoValidation()
	{
		base.DoValidation();
	}
}
}
