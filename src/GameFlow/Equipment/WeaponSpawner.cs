/*
 * Part spawner that asks the provider for any weapon, primary or secondary alike.
 */
using GameFlow.Equipment;
using UnityEngine;

namespace GameFlow.Equipment {
	internal class WeaponSpawner : Part_Spawner {
		protected override CollectiblePart GeneratePart (EquipmentProvider provider, LevelLoader.Level level, int difficulty) {
			return provider.GetWeapon (level, difficulty);
		}
	}
}
