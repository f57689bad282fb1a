/*
 * Part spawner that asks the provider for a weapon whose IsPrimary is true.
 */
using GameFlow.Equipment;
using UnityEngine;

namespace GameFlow.Equipment {
	internal class PrimaryWeaponSpawner : Part_Spawner {
		protected override CollectiblePart GeneratePart (EquipmentProvider provider, LevelLoader.Level level, int difficulty) {
			return provider.GetPrimaryWeapon (level, difficulty);
		}
	}
}
