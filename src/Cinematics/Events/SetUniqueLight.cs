/*
 * Drives one Light's intensity along curve over Duration in a coroutine, then completes. Skipping
 * stops the coroutine and applies the curve's value at 1.
 */
using UnityEngine;
using System.Collections;
using Sequences;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Unique Light")]
public class SetUniqueLight : FixedTimeEventBehaviour {
	private float timer;
	
	public Light light;
	
	public AnimationCurve curve;
	
	public override bool RunIfSkipping{
		get { return true; }
	}
	protected override void Execute()
    {
		StartCoroutine(Execution());
    }
    IEnumerator Execution()
    {
		while(timer < Duration){
			timer += Time.deltaTime;
			
			// The curve value is the intensity itself, not a blend weight: a curve ending at 3
			// leaves the light at intensity 3.
			light.intensity = curve.Evaluate(timer/Duration);
			yield return null;
		}
		Complete(TerminationState.Success);
    }
    protected override void DoSkip()
	{
		StopAllCoroutines();
		light.intensity = curve.Evaluate(1.0f);
		Complete(Sequences.TerminationState.Success);
	}
	
	protected override void DoValidation()
	{
		base.DoValidation();
	}
}
}
