using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Changes the camera vector.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Change Camera Vector")]
	public class ChangeCameraVector: EventBehaviour
	{
		public override bool RunIfSkipping
		{
			get
			{
				return true;
			}
		}

		public override void Run()
		{
			// Transforms from player direction as a local space (X -> Right, Y -> Up, Z -> Forward).
			if (relativeToPlayer)
			{	
				// TransformDirection applies only the player's rotation, ignoring position and
				// scale.
				vector = Level_Controller.player.transform.TransformDirection(vector);
			}
			CameraState.currentVector = vector;
		}

		//	-------
		//	 Props
		//	-------
		
		public Vector3 vector;
		public bool relativeToPlayer = true;
	}
}
