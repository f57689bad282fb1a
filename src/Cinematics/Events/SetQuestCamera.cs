/*
 * Looks for a BossQuestMarker under the current room and, if one exists, writes its transform into
 * the assigned Static_CameraState's t field.
 */
using UnityEngine;
using Cinematics.Events;
using Cinematics;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Quest Event: Set Camera Target to Boss door")]
public class SetQuestCamera : EventBehaviour 
{
	public Static_CameraState state;
	public override bool RunIfSkipping { get { return true; } }
	public override void Run() {
		BossQuestMarker marker = Level_Controller.CurrentRoom.GetComponentInChildren<BossQuestMarker>();
		// With no marker, the camera state keeps whatever target it already had.
		if(marker != null ){
			state.t = marker.transform;
		}
	}
}
}
