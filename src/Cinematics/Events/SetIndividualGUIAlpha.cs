/*
 * Fades a UIWidget's alpha along alphaCurve over Duration. Execute starts a coroutine that
 * activates the widget, samples the curve each frame and then reports success. Skipping stops the
 * coroutine and jumps straight to the curve's value at 1.
 */
using UnityEngine;
using System.Collections;
using Sequences;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Widget Alpha")]
public class SetIndividualGUIAlpha : FixedTimeEventBehaviour {
	public UIWidget target;
	private float timer;
	
	public AnimationCurve alphaCurve;
	
	public override bool RunIfSkipping{
		get { return true; }
	}
	protected override void Execute()
    {
		StartCoroutine(Execution());
    }
    IEnumerator Execution()
    {
		target.gameObject.SetActive(true);
		// Normalised time timer/Duration is the curve input: with Duration 2 and timer 0.5 the
		// curve is sampled at 0.25. Because timer grows before sampling, the last sample can go
		// past 1.
		while(timer < Duration){
			timer += Time.deltaTime;
			target.alpha = alphaCurve.Evaluate(timer/Duration);
			yield return null;
		}
		Complete(TerminationState.Success);
    }
    protected override void DoSkip()
	{
		StopAllCoroutines();
		target.alpha = alphaCurve.Evaluate(1.0f);
		Complete(Sequences.TerminationState.Success);
	}
	
	protected override void DoValidation()
	{
		base.DoValidation();
	}
}
}
