/*
 * Instantiates the configured modifier pickup at partPlace on every call, without caching, and
 * marks the spawner as spawned when instantiation succeeds.
 */
using GameFlow.Pickups;
using UnityEngine;

public class PickupSpawner : ItemSpawner<ModifierPickup> {
    [SerializeField]
    private ModifierPickup pickupPrefab;

    public override ModifierPickup SpawnItem(LevelLoader.Level level, int difficulty) {
        ItemSpawned = Instantiate(pickupPrefab, partPlace.position, partPlace.rotation);
        HasSpawned = ItemSpawned != null;
        return ItemSpawned;
    }
}
