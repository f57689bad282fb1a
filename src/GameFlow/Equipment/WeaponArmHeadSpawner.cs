/*
 * Part spawner that lets the provider pick one part among weapons, heads and arms for the given
 * level and difficulty.
 */
using UnityEngine;

namespace GameFlow.Equipment {
	public class WeaponArmHeadSpawner : Part_Spawner {
		protected override CollectiblePart GeneratePart(EquipmentProvider provider, LevelLoader.Level level, int difficulty) {
			return provider.GetEquipment (level, difficulty, 
				CollectiblePart.PartType.WEAPON, 
				CollectiblePart.PartType.HEAD, 
				CollectiblePart.PartType.ARM);
		}
	}
}
