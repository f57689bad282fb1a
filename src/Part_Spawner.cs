/*
 * Spawns one equipment part through the assigned Provider and caches it, so later calls return the
 * same part.
 */
using GameFlow.Equipment;
using UnityEngine;

public class Part_Spawner : ItemSpawner<CollectiblePart> {
    
    public EquipmentProvider Provider { get; set; }

    public override CollectiblePart SpawnItem(LevelLoader.Level level, int difficulty) {
        if (HasSpawned) {
            return ItemSpawned;
        }

        ItemSpawned = GeneratePart(Provider, level, difficulty);

        // A null part leaves HasSpawned false, so the next call asks the provider again.
        if (ItemSpawned == null) {
            return null;
        }
        
        HasSpawned = true;
        DangerLevel = ItemSpawned.DangerLevel;

        return ItemSpawned;        
    }

    protected virtual CollectiblePart GeneratePart(EquipmentProvider provider, LevelLoader.Level level, int difficulty) {
        return provider.GetEquipment(level, difficulty);
    }
}
