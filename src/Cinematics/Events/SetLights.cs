/*
 * Sets the light intensity of the Room_Controller found among this object's ancestors to
 * setLightTo in one step.
 */
using UnityEngine;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Room Lights")]
public class SetLights : EventBehaviour
{
	public float setLightTo;
	public override bool RunIfSkipping{
		get { return true; }
	}
	
	public override void Run()
	{
		Room_Controller room = null;
		room = gameObject.GetComponentInAncestor<Room_Controller>();
        // With no Room_Controller ancestor, the event throws InvalidOperationException and changes
        // no lights.
        if (room == null) {
            throw new System.InvalidOperationException("LockRoom event must be child of an EnemySpawner or a Room_Controller.");
        }
        room.SetLightsIntensity(setLightTo);
	}
}
}
