/*
 * Points the assigned Static_CameraState at the first Enemy_CharacterController in the scene by
 * writing that controller's transform into the state's t field.
 */
using UnityEngine;
using Cinematics.Events;
using Cinematics;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set camera to Target Enemy")]
public class SetCameraTarget : EventBehaviour 
{
	public Static_CameraState cameraState;
	public override bool RunIfSkipping { get { return true; } }
	public override void Run() {
		cameraState.t = FindObjectOfType<Enemy_CharacterController>().transform;
	}
}
}
