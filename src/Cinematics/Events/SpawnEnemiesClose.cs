/*
 * Calls Spawn on an EnemySpawner that must be on this object's direct parent. Unlike the ancestor
 * search in SpawnEnemies, a spawner higher up is not found and the event throws.
 */
using UnityEngine;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Spawn close enemies")]
public class SpawnEnemiesClose : EventBehaviour
{
	public override bool RunIfSkipping{
		get { return true; }
	}

	public override void Run()
	{
		 var spawner = transform.parent.GetComponent<EnemySpawner>();
        if (spawner == null) {
            throw new System.InvalidOperationException("SpawnEnemies event must be child of an EnemySpawner.");
        }
        spawner.Spawn();
    }
}
}
