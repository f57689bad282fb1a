/*
 * Part spawner that draws any head, body, arm or leg part from the provider, never a weapon.
 */
using GameFlow.Equipment;
using UnityEngine;

namespace GameFlow.Equipment {
	internal class BodyPartSpawner : Part_Spawner {
		protected override CollectiblePart GeneratePart (EquipmentProvider provider, LevelLoader.Level level, int difficulty) {
			return provider.GetBodyPart (level, difficulty);
		}
	}
}
