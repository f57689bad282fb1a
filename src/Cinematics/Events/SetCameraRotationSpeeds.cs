/*
 * Writes allowRotating into the static Game_Controller.isInCameraControl flag when run; no speed
 * values are set.
 */
using UnityEngine;
using Sequences;


namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Set Camera Rotation")]
	public class SetCameraRotationSpeeds : EventBehaviour
	{
		public bool allowRotating = true;

		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		public override void Run()
		{
			Game_Controller.isInCameraControl = allowRotating;
		}
	}
}
