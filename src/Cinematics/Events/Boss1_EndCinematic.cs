/*
 * Cinematic event for the boss's death. Over Duration it moves the upper door up, the lower door
 * down, and both cylinders up along openCurve. It then snaps them to the curve's end values,
 * activates levelLoadCinematic and completes with success. DoSkip stops the coroutine and applies
 * the same end state using the Y values Execution recorded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cinematics.Events{
	
	[AddComponentMenu("Heart&Slash/Takes/Event: Boss 1_1 (Kinght) Death Sequence")]
	public class Boss1_EndCinematic : FixedTimeEventBehaviour {

		public override bool RunIfSkipping {
			get {
				return true;
			}
		}

		public Transform upDoor;
		public float upAmount;
		public Transform downDoor;
		public float downAmount;
		float originalUpY, originalDownY;

		public Transform cylinder1;
		public Transform cylinder2;
		float originalcylinder1, originalcylinder2;
		public float cylinderupAmount;
		public GameObject levelLoadCinematic;

		public AnimationCurve openCurve;

		protected override void Execute ()
		{
			StartCoroutine(Execution());
		}
		
		public IEnumerator Execution()
		{
			// The pieces are reparented to this object first, so the recorded Y values and the
			// offsets are all in this transform's local space.
			upDoor.parent = this.transform;
			downDoor.parent = this.transform;

			cylinder1.parent = this.transform;
			cylinder2.parent = this.transform;

			originalUpY = upDoor.transform.localPosition.y;
			originalDownY = downDoor.transform.localPosition.y;
			originalcylinder1 = cylinder1.transform.localPosition.y;
			originalcylinder2 = cylinder2.transform.localPosition.y;
			// One step per frame. For example, with Duration 2, the curve is read at 0.5 when the
			// timer reaches 1.
			for(float timer=0; timer<Duration; timer+=Time.deltaTime){	

				upDoor.transform.localPosition = new Vector3(upDoor.transform.localPosition.x, originalUpY+(openCurve.Evaluate(timer/Duration)*(upAmount)), upDoor.transform.localPosition.z);
				// The lower door subtracts its amount; the other pieces add theirs.
				downDoor.transform.localPosition = new Vector3(downDoor.transform.localPosition.x, originalDownY-(openCurve.Evaluate(timer/Duration)*(downAmount)), downDoor.transform.localPosition.z);
				
				cylinder1.transform.localPosition = new Vector3(cylinder1.transform.localPosition.x, originalcylinder1+(openCurve.Evaluate(timer/Duration)*(cylinderupAmount)), cylinder1.transform.localPosition.z);
				cylinder2.transform.localPosition = new Vector3(cylinder2.transform.localPosition.x, originalcylinder2+(openCurve.Evaluate(timer/Duration)*(cylinderupAmount)), cylinder2.transform.localPosition.z);
				yield return null;
			}
			// The last frame's timer is below Duration, so after the loop every piece is set to
			// the curve's value at 1.
			levelLoadCinematic.SetActive(true);
			upDoor.transform.localPosition = new Vector3(upDoor.transform.localPosition.x, originalUpY+(openCurve.Evaluate(1.0f)*(upAmount)), upDoor.transform.localPosition.z);
			downDoor.transform.localPosition = new Vector3(downDoor.transform.localPosition.x, originalDownY-((openCurve.Evaluate(1.0f)*(downAmount))), downDoor.transform.localPosition.z);
			
			cylinder1.transform.localPosition = new Vector3(cylinder1.transform.localPosition.x, originalcylinder1+((openCurve.Evaluate(1.0f)*(cylinderupAmount))), cylinder1.transform.localPosition.z);
			cylinder2.transform.localPosition = new Vector3(cylinder2.transform.localPosition.x, originalcylinder2+((openCurve.Evaluate(1.0f)*(cylinderupAmount))), cylinder2.transform.localPosition.z);
			Complete(Sequences.TerminationState.Success);	
		}
		
		protected override void DoSkip ()
		{
			// Stopping the coroutine halts Execution mid-loop before the same end positions and
			// completion are applied.
			StopAllCoroutines();
			levelLoadCinematic.SetActive(true);
			upDoor.transform.localPosition = new Vector3(upDoor.transform.localPosition.x, originalUpY+(openCurve.Evaluate(1.0f)*(upAmount)), upDoor.transform.localPosition.z);
			downDoor.transform.localPosition = new Vector3(downDoor.transform.localPosition.x, originalDownY-((openCurve.Evaluate(1.0f)*(downAmount))), downDoor.transform.localPosition.z);
			
			cylinder1.transform.localPosition = new Vector3(cylinder1.transform.localPosition.x, originalcylinder1+((openCurve.Evaluate(1.0f)*(cylinderupAmount))), cylinder1.transform.localPosition.z);
			cylinder2.transform.localPosition = new Vector3(cylinder2.transform.localPosition.x, originalcylinder2+((openCurve.Evaluate(1.0f)*(cylinderupAmount))), cylinder2.transform.localPosition.z);
			Complete(Sequences.TerminationState.Success);	
		}
	}
}
