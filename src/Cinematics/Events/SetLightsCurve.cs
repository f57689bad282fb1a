/*
 * Animates the maxIntensity of a room's main lights from its value at start to setLightTo over
 * Duration, with ambientCurve shaping the progress. Execute picks the room and records the start
 * value. The coroutine writes a new value and calls Level_Controller.ForceLights every frame, and
 * DoSkip jumps to the end state. Each path ends with Complete(Success).
 */
using UnityEngine;
using System.Collections;
using Sequences;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Room Lights on Curve")]
public class SetLightsCurve : FixedTimeEventBehaviour
{
	public float setLightTo;
	private float originalInt;
	private float timer;
	private Room_Controller room;
	public AnimationCurve ambientCurve;
	public override bool RunIfSkipping{
		get { return true; }
	}
	protected override void Execute()
	{
		room = transform.GetComponentInAncestor<Room_Controller>();
        // With no Room_Controller ancestor, the level's CurrentRoom is used. Both branches then
        // record the start intensity and start the same coroutine.
        if (room == null) {
            room = Level_Controller.CurrentRoom;
			
			originalInt = room.main_Lights.maxIntensity;
            StartCoroutine(Execution());
        }else{
			originalInt = room.main_Lights.maxIntensity;
			StartCoroutine(Execution());
		}
	}
	
	IEnumerator Execution()
	{
		while(timer<Duration){
			timer += Time.deltaTime;
			// The curve output is the Lerp weight, which Mathf.Lerp clamps to 0..1. Going from 2
			// towards 0 with a curve value of 0.25 gives an intensity of 1.5.
			room.main_Lights.maxIntensity = Mathf.Lerp(originalInt, setLightTo, ambientCurve.Evaluate(timer/Duration));
			Level_Controller.ForceLights();
			yield return null;
		}
		Complete(TerminationState.Success);
	}
	
	protected override void DoSkip()
	{
		StopAllCoroutines();
		// Skip applies the curve's weight at 1 to the recorded start value, then forces a light
		// refresh.
		room.main_Lights.maxIntensity = Mathf.Lerp(originalInt, setLightTo, ambientCurve.Evaluate(1f));
		Level_Controller.ForceLights();
		Complete(Sequences.TerminationState.Success);
	}
	
	protected override void DoValidation()
	{
		base.DoValidation();
	}
}
}
