/*
 * Finds the EnemySpawner among this object's ancestors and calls SpawnEnemies on roomThisSpawnsTo.
 * It throws InvalidOperationException when no such ancestor exists.
 */
using UnityEngine;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Spawn enemies")]
public class SpawnEnemies : EventBehaviour
{
	public override bool RunIfSkipping{
		get { return true; }
	}

	public override void Run()
	{
		 var spawner = gameObject.GetComponentInAncestor<EnemySpawner>();
        if (spawner == null) {
            throw new System.InvalidOperationException("SpawnEnemies event must be child of an EnemySpawner.");
        }
        spawner.roomThisSpawnsTo.SpawnEnemies();
    }
}
}
