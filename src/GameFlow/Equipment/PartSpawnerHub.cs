/*
 * On the first call, places a part spawner at this hub: it rolls against Probability, instantiates
 * the spawner prefab with the given provider, requests a part and seats it at partPlace. Returns
 * whether a part was placed.
 */
using GameFlow.Spawners;
using UnityEngine;

namespace GameFlow.Equipment {
	public class PartSpawnerHub : ItemSpawnerHub<Part_Spawner, CollectiblePart> {
		public bool CreateSpawner(EquipmentProvider provider,
			LevelLoader.Level level, int difficulty) {
			// Later calls create nothing new; they only report whether the earlier attempt left a
			// spawner that has spawned.
			if (creationAttempted) {
				Debug.LogWarning ("Retried spawning on " + gameObject.name, gameObject);
				return SpawnerInstance != null && SpawnerInstance.HasSpawned;
			}
			creationAttempted = true;

			// The float Random.Range includes both ends. With Probability 0.3, a roll of 0.5 skips
			// and a roll of 0.2 spawns; a Probability of 0 never spawns.
			if (Probability <= Random.Range (0.0f, 1.0f)) {
				return false;
			}

			SpawnerInstance = (Part_Spawner)Instantiate (spawner, 
				transform.position, transform.rotation);
			SpawnerInstance.Provider = provider;

			CollectiblePart part = SpawnerInstance.SpawnItem (level, difficulty);
			if (part == null) { //Provider exhausted
				Debug.LogWarning ("No part generated. Destroying spawner");
				DestroyImmediate (SpawnerInstance.gameObject);
				SpawnerInstance = null;
				return false;
			} else {
				Debug.Log (string.Format ("Spawned {0} equipment '{1}' unlocked with '{2}'",
					part.partType, part.gameObject.name, !string.IsNullOrEmpty (part.UnlockQuest) 
						? part.UnlockQuest : "----"));
			}

			SpawnerInstance.transform.parent = transform;
			part.transform.parent = SpawnerInstance.partPlace;
			part.transform.localPosition = new Vector3 (0, 0, 0);
			part.transform.localRotation = Quaternion.identity;

			return true;
		}
	}
}
