using UnityEngine;

namespace GameFlow.Spawners {
	/// <summary>
	/// A place in a room where an item may appear. When the room is built, the hub tries once, with
	/// the given Probability, to put a copy of its spawner prefab here; the copy then spawns the
	/// item.
	/// </summary>
	public abstract class ItemSpawnerHub<TSpawner, TItem> : MonoBehaviour
		where TSpawner : ItemSpawner<TItem>
		where TItem : class, ISpawnable {

		[SerializeField]
		protected TSpawner spawner;

		/// <summary>
		/// Chance, from 0 to 1, that the attempt places a spawner at all.
		/// </summary>
		[SerializeField]
		[Range(0f, 1f)]
		private float probability = 1f;

		protected bool creationAttempted;

		public float Probability {
			get { return probability; }
		}

		/// <summary>
		/// The spawner placed here, or null when none was (or it was removed).
		/// </summary>
		public TSpawner SpawnerInstance { get; protected set; }

		/// <summary>
		/// The item the placed spawner produced, or null.
		/// </summary>
		public TItem PartSpawned {
			get {
				return SpawnerInstance != null && SpawnerInstance.HasSpawned ? SpawnerInstance.ItemSpawned : null;
			}
		}
	}
}
