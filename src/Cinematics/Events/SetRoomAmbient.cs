/*
 * Blends a room's ambientColor from its value at start to targetColor over Duration, weighted by
 * ambientCurve, and calls Level_Controller.ForceLights after each write. Execute chooses the room
 * and records the start colour. The coroutine steps once per frame, and DoSkip finishes at once.
 * All paths end with Complete(Success).
 */
using UnityEngine;
using System.Collections;
using Sequences;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: SetAmbientLight")]
public class SetRoomAmbient : FixedTimeEventBehaviour {
	public Color targetColor;
	private Color originalColor;
	private float timer;
	private Room_Controller room;
	
	public AnimationCurve ambientCurve;
	
	public override bool RunIfSkipping{
		get { return true; }
	}
	protected override void Execute()
	{
		room = transform.GetComponentInAncestor<Room_Controller>();
        // With no Room_Controller ancestor, the level's CurrentRoom is used.
        if (room == null) {
            room = Level_Controller.CurrentRoom;
            originalColor = room.ambientColor;
            StartCoroutine(Execution());
        }else{
			originalColor = room.ambientColor;
			StartCoroutine(Execution());
		}
	}
	
	IEnumerator Execution()
	{
		while(timer<Duration){
			timer += Time.deltaTime;
			
			room.ambientColor = Color.Lerp(originalColor, targetColor, ambientCurve.Evaluate(timer/Duration));
			Level_Controller.ForceLights();
			yield return null;
		}
		Complete(TerminationState.Success);
	}
	
	protected override void DoSkip()
	{
		StopAllCoroutines();
		// Skip blends from the room's current colour rather than originalColor. With a curve value
		// of 1 at the end, the result is targetColor either way.
		room.ambientColor = Color.Lerp(
			room.ambientColor,
			targetColor,
			ambientCurve.Evaluate(1f));
		
		Level_Controller.ForceLights();
		Complete(Sequences.TerminationState.Success);
	}
	
	protected override void DoValidation()
	{
		base.DoValidation();
	}
}
}
