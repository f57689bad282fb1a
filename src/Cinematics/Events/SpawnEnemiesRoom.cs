/*
 * Calls SpawnEnemies on the Room_Controller found among this object's ancestors, with no
 * EnemySpawner step. Without such an ancestor it throws InvalidOperationException.
 */
using UnityEngine;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Spawn enemies in Room")]
public class SpawnEnemiesRoom : EventBehaviour
{
	public override bool RunIfSkipping{
		get { return true; }
	}

	public override void Run()
	{
		Room_Controller room = gameObject.GetComponentInAncestor<Room_Controller>();
        if (room == null) {
            throw new System.InvalidOperationException("SpawnEnemies event must be child of a Room_controller.");
        }
        room.SpawnEnemies();
    }
}
}
