/*
 * Waits for camera turns: records GameCamera's forward direction, waits Duration, then counts
 * turns of more than 30 degrees from the last recorded direction and completes after three. Skip
 * stops the coroutine, clears its handle and completes at once.
 */
using UnityEngine;
using System.Collections;
using Sequences;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Camera")]
public class WaitForCameraTutorial : FixedTimeEventBehaviour 
{
	private Vector3 originalVector;
	private Coroutine execution;
	private float timeBetweenReads;
	private int numberReads = 3;
	private float angles = 30f;
	public override bool RunIfSkipping { get { return true; } }
	protected override void Execute(){
		execution = StartCoroutine(Execution());
	}
	
	IEnumerator Execution(){
		originalVector = CameraController.GameCamera.transform.forward;
		yield return new WaitForSeconds(Duration);
		bool done = false;
		int reads = 0;
		while(!done){
			// A counted turn resets the reference, so each count needs a fresh swing. Turning from
			// 0 to 35 degrees counts once, and the next count needs more than 30 degrees away from
			// 35.
			if(Vector3.Angle(originalVector, CameraController.GameCamera.transform.forward)>angles){
				originalVector = CameraController.GameCamera.transform.forward;
				reads++;
				if(reads>=numberReads){
					done = true;
				}
			}else{
				// Only this branch yields. After a count, the loop rechecks at once, finds an
				// angle of zero against the new reference and waits here.
				yield return new WaitForSeconds(timeBetweenReads);
			}
		}
		Complete(TerminationState.Success);
	}
	
	protected override void DoSkip(){
		if(execution != null){
			StopCoroutine(execution);
			execution = null;
		}
		Complete(TerminationState.Success);
	}

}
}
