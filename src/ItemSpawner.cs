using UnityEngine;

/// <summary>
/// Base class for spawners of one ISpawnable kind. Subclasses record the result through the
/// protected setters.
/// </summary>
public abstract class ItemSpawner<T> : MonoBehaviour where T : class, ISpawnable {
	
	/// <summary>
	/// Item that it has been selected to be spawned
	/// </summary>
	private T itemSpawned;

	public Transform partPlace;

	/// <summary>
	/// Flag that informs if the item has been spawned
	/// </summary>
	private bool hasSpawned = false;

	private int dangerLevel;

	public T ItemSpawned {
		get {
			return itemSpawned;
		}
		protected set {
			itemSpawned = value;
		}
	}

	public bool HasSpawned {
		get {
			return hasSpawned;
		}
		protected set {
			hasSpawned = value;
		}
	}

	public int DangerLevel {
		get {
			return dangerLevel;
		}
		protected set {
			// Negative values are ignored, so the previous level is kept (zero at first).
			if(value >= 0) {
				dangerLevel = value;
			}
		}
	}

	/// <summary>
	/// Spawn an item, keeping the reference in itemSpawned
	/// </summary>
	public abstract T SpawnItem(LevelLoader.Level level, int difficulty);
	
}
