/*
 * Starts a camera shake of length Duration at location's position with the given intensity, waits
 * the same Duration and then completes. Skipping stops the wait, calls Level_Controller.StopShake
 * and completes at once.
 */
using UnityEngine;
using System.Collections;
using Sequences;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Shake Camera")]
public class ShakeCam_Event : FixedTimeEventBehaviour {
	public Transform location;
	public float intensity;
	public override bool RunIfSkipping{
		get { return true; }
	}
    protected override void Execute()
    {
		StartCoroutine(Execution());
    }
    IEnumerator Execution()
    {
        Level_Controller.ShakeCam(Duration, location.position, intensity);
		yield return new WaitForSeconds(Duration);
		Complete(TerminationState.Success);
    }
    protected override void DoSkip()
	{
		StopAllCoroutines();
		Level_Controller.StopShake();
		Complete(Sequences.TerminationState.Success);
	}
}
}
