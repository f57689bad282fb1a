using GameFlow.Pickups;
using UnityEngine;

namespace GameFlow.Spawners {
	/// <summary>
	/// Hub that may place a modifier pickup spawner in a room.
	/// </summary>
	public class PickupSpawnerHub : ItemSpawnerHub<PickupSpawner, ModifierPickup> {
		/// <summary>
		/// Only the first call does anything; later ones report whether it left a spawned pickup.
		/// </summary>
		public bool CreateSpawner(LevelLoader.Level level, int difficulty) {
			if (creationAttempted) {
				Debug.LogWarning("Retried spawning on " + gameObject.name, gameObject);
				return SpawnerInstance != null && SpawnerInstance.HasSpawned;
			}
			creationAttempted = true;

			if (Probability <= Random.Range(0.0f, 1.0f)) {
				return false;
			}

			SpawnerInstance = Instantiate(spawner, transform.position, transform.rotation);

			if (SpawnerInstance.SpawnItem(level, difficulty) == null) {
				Debug.LogWarning("No pickup generated. Destroying spawner");
				DestroyImmediate(SpawnerInstance.gameObject);
				SpawnerInstance = null;
				return false;
			}

			SpawnerInstance.transform.parent = transform;
			return true;
		}
	}
}
