/*
 * Moves the first Enemy_CharacterController found in the scene to the world position of the target
 * transform in one step.
 */
using UnityEngine;
using Cinematics.Events;
using Cinematics;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Set Slash Position")]
public class SetSlashPos : EventBehaviour 
{
	public Transform target;
	public override bool RunIfSkipping { get { return true; } }
	public override void Run() {
		FindObjectOfType<Enemy_CharacterController>().transform.position = target.position;
	}
}
}
