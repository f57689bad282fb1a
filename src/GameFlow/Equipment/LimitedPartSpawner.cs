/*
 * Part spawner limited to its own inspector list of parts. With respectAvailability set, it picks
 * through the provider's availability tracking; otherwise it picks uniformly and may repeat a
 * part.
 */
using GameFlow.Equipment;
using UnityEngine;

namespace GameFlow.Equipment {
	internal class LimitedPartSpawner : Part_Spawner {
		[SerializeField]
		private CollectiblePart[] parts;
		[SerializeField]
		private bool respectAvailability = true;

		protected override CollectiblePart GeneratePart (EquipmentProvider provider, LevelLoader.Level level, int difficulty) {
			return respectAvailability 
				? provider.GetExternalEquipment (level, difficulty, parts)
				: provider.GetExternalEquipmentNonExclusively (level, difficulty, parts);
		}
	}
}
