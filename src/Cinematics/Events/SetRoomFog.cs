/*
 * Blends a room's fogColor and fogDensity from their values at start to targetColor and
 * targetDensity over Duration. Execute chooses the room and records both start values. The
 * coroutine advances once per frame and forces a light refresh, and DoSkip stops it and writes the
 * end state. Every path ends with Complete(Success).
 */
using UnityEngine;
using System.Collections;
using Sequences;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Fog")]
public class SetRoomFog : FixedTimeEventBehaviour {
	public Color targetColor;
	public float targetDensity;
	private Color originalColor;
	private float originalDensity;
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
            originalColor = room.fogColor;
            originalDensity = room.fogDensity;
            StartCoroutine(Execution());
        }else{
			originalColor = room.fogColor;
			originalDensity = room.fogDensity;
			StartCoroutine(Execution());
		}
	}
	
	IEnumerator Execution()
	{
		while(timer<Duration){
			timer += Time.deltaTime;
			
			room.fogColor = Color.Lerp(originalColor, targetColor, ambientCurve.Evaluate(timer/Duration));
			// Colour and density share one curve sample, so they move in step: at weight 0.5, a
			// density going from 0.02 to 0.06 is at 0.04.
			room.fogDensity= Mathf.Lerp(originalDensity, targetDensity, ambientCurve.Evaluate(timer/Duration));
			Level_Controller.ForceLights();
			yield return null;
		}
		Complete(TerminationState.Success);
	}
	
	protected override void DoSkip()
	{
		StopAllCoroutines();
		room.fogColor = Color.Lerp(
			originalColor,
			targetColor,
			ambientCurve.Evaluate(1f));
		// Skip blends from the recorded start values, using the curve at 1 for both colour and
		// density.
		room.fogDensity = Mathf.Lerp(originalDensity, targetDensity, ambientCurve.Evaluate(1f));
		
		Level_Controller.ForceLights();
		Complete(Sequences.TerminationState.Success);
	}
	
	protected override void DoValidation()
	{
		base.DoValidation();
	}
}
}
