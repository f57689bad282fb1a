/*
 * Puts the camera controller into a given CameraState for Duration seconds. It then optionally
 * releases that state and moves the controller back to where the camera was when the event began.
 * DoSkip performs the same release and reset at once. camController is shared by both paths and
 * cleared to null when either finishes.
 */
using System.Collections;
using Assets.IUnified;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Changes the camera state for given duration. Can release state when done.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Change camera state")]
	public class ChangeCameraState: FixedTimeEventBehaviour
	{
		//	----------
		//	 Overrides
		//	----------

		public override bool RunIfSkipping
		{
			get
			{
				return true;
			}
		}

		protected override void Execute()
		{
			StartCoroutine(Execution());
		}

		private IEnumerator Execution()
		{
			Camera cam = CameraController.GameCamera;
			camController = CameraController._instance;
			camController.SetState(state);

			// The position is read from the camera after the state is set, but it is written back
			// to the controller's transform later.
			cpos = cam.transform.position;

			yield return new WaitForSeconds(Duration);

			if (releaseState)
			{
				camController.ReleaseState(assumeNewVector);
			}

			if (resetToOriginalPosition)
			{
				camController.transform.position = cpos;
			}

			camController = null;
			Complete(Sequences.TerminationState.Success);
		}
		
		protected override void DoSkip()
		{
			StopAllCoroutines();

			if (releaseState)
			{
				camController.ReleaseState(assumeNewVector);
			}
			
			if (resetToOriginalPosition)
			{
				camController.transform.position = cpos;
			}
			
			camController = null;
			Complete(Sequences.TerminationState.Success);
		}
		
		//	-------
		//	 Props
		//	-------
		
		[SerializeField]
		private CameraState state;

		private CameraController camController = null;

		public bool setVector = false;
		/// <summary>
		/// Passed to ReleaseState on both the normal path and the skip path.
		/// </summary>
		public bool assumeNewVector = false;

		private Vector3 cpos = Vector3.zero;

		public bool resetToOriginalPosition = true;
		public bool releaseState = true;
	}
}
