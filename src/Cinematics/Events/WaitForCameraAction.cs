/*
 * Tutorial wait that, after Duration seconds, polls CameraState.isPressed once per frame and
 * completes when it becomes true. The coroutine handle is kept so DoSkip can stop this coroutine
 * alone.
 */
using UnityEngine;
using System.Collections;
using Sequences;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Camera Action")]
public class WaitForCameraAction : FixedTimeEventBehaviour 
{
	private float angles = 30f;
	private bool done = true;
	private Coroutine execution;
	public override bool RunIfSkipping { get { return true; } }
	protected override void Execute(){
		execution = StartCoroutine(Execution());
	}
	
	IEnumerator Execution(){
		yield return new WaitForSeconds(Duration);
		// If isPressed is already true when the delay ends, completion happens in that same frame.
		while(!CameraState.isPressed){	
			yield return null;
		}
		Complete(TerminationState.Success);
	}
	
	/// <summary>
	/// Skip stops the waiting coroutine, then completes the event.
	/// </summary>
	protected override void DoSkip(){
		if(execution != null) StopCoroutine(execution);
		Complete(TerminationState.Success);
	}

}
}
