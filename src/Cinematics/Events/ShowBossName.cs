/*
 * Shows a name image as a new UISprite on the shared GUI panel, fades it along alphaCurve over
 * Duration, then removes it from the panel. Execute builds and sizes the sprite, starting at alpha
 * 0 and depth 19, and starts the fade coroutine. DoSkip stops the fade and removes the sprite at
 * once.
 */
using UnityEngine;
using System.Collections;
using Camera_GUI.GUI.HUD;
using Sequences;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Show Boss Name")]
public class ShowBossName : FixedTimeEventBehaviour {
	public Texture nameTexture;
	private UISprite nameSprite;
	private float timer;
	
	public AnimationCurve alphaCurve;
	
	public override bool RunIfSkipping{
		get { return true; }
	}
	protected override void Execute()
	{
		nameSprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
		nameSprite.name = "_Boss_Name";
        nameSprite.atlas = GUI_NGUI_Manager._instance.atlas;
        // The atlas sprite is chosen by the texture's name, so the texture itself only supplies
        // that name and its size.
        nameSprite.spriteName = nameTexture.name;
		nameSprite.alpha = 0;
        nameSprite.depth = 19;

        // Screen.height/4 is integer division done before the float conversion. On a 1080-pixel
        // screen the height is 270, and a 512x128 texture gives a width of 4*270 = 1080, which
        // keeps the texture's aspect ratio.
        float height = Screen.height/4;
        float width = (float)nameTexture.width/(float)nameTexture.height*height;
		
		// The x value of minus half the width centres the rect horizontally. With the numbers
		// above, the call receives (-540, -405, 1080, 270).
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
		StopAllCoroutines();
		GUI_NGUI_Manager._instance.panel.RemoveWidget(nameSprite);
		Complete(Sequences.TerminationState.Success);
	}
	
	protected override void DoValidation()
	{
		base.DoValidation();
	}
}
}
