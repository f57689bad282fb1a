/*
 * Calls ReleaseState on the static CameraController instance once, when the event runs.
 */
using UnityEngine;
using Sequences;

namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Release Camera")]
	public class ReleaseCameraEvent: EventBehaviour
	{
		
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		public override void Run()
		{
			CameraController._instance.ReleaseState();
		}
		
	}
}
