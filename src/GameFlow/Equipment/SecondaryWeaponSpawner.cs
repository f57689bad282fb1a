/*
 * Part spawner that asks the provider for a weapon whose IsPrimary is false.
 */
using GameFlow.Equipment;
using UnityEngine;

namespace GameFlow.Equipment {
	internal class SecondaryWeaponSpawner : Part_Spawner
	{
		protected override CollectiblePart GeneratePart (EquipmentProvider provider, LevelLoader.Level level, int difficulty) {
			return provider.GetSecondaryWeapon (level, difficulty);
		}
	}
}
