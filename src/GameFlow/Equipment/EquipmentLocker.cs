/*
 * Tracks which collectible parts may still be handed out, using a set of unlocked parts and a set
 * already made unavailable. Its queries return unlocked parts that are not unavailable, filtered
 * by level, difficulty and part type. The copy constructor lets a provider take a snapshot of this
 * state and restore it later. The Where-based queries are evaluated lazily, so they reflect
 * changes made to the sets after they were returned.
 */
using System.Collections.Generic;
using System.Linq;

namespace GameFlow.Equipment {
	public class EquipmentLocker {
		private HashSet<CollectiblePart> unavailableParts;
		private HashSet<CollectiblePart> unlockedParts;

		public EquipmentLocker (IEnumerable<CollectiblePart> availableParts) {
			this.unlockedParts = new HashSet<CollectiblePart> (availableParts);
			this.unavailableParts = new HashSet<CollectiblePart> ();
		}

		/// <summary>
		/// Copies both sets into new HashSets, so later changes to either locker leave the other
		/// untouched.
		/// </summary>
		public EquipmentLocker (EquipmentLocker other) {
			this.unlockedParts = new HashSet<CollectiblePart> (other.unlockedParts);
			this.unavailableParts = new HashSet<CollectiblePart> (other.unavailableParts);
		}

		/// <summary>
		/// Unlocking an already unlocked part changes nothing.
		/// </summary>
		public void Unlock (CollectiblePart part) {
			if (!unlockedParts.Contains (part)) {
				unlockedParts.Add (part);
			}
		}

		public bool IsUnlocked (CollectiblePart part) {
			return unlockedParts.Contains (part);
		}

		public bool IsUnavailable (CollectiblePart part) {
			return unavailableParts.Contains (part);
		}

		/// <summary>
		/// Marking a part twice has no further effect.
		/// </summary>
		public void MakeUnavailable (CollectiblePart part) {
			if (!unavailableParts.Contains (part)) {
				unavailableParts.Add (part);
			}
		}

		public IEnumerable<CollectiblePart> GetAllAvailableEquipment () {
			// The query runs only when enumerated, so parts made unavailable afterwards drop out
			// of a sequence returned earlier.
			return unlockedParts.Where (part => !unavailableParts.Contains (part));
		}

		public IEnumerable<CollectiblePart> GetUnavailableEquipment () {
			// Returns the live set itself, so what the caller sees keeps changing as parts are
			// made unavailable.
			return unavailableParts;
		}

		public void SetUnavailableEquipment (IEnumerable<CollectiblePart> parts) {
			// Replaces the whole set rather than merging, so parts marked unavailable earlier are
			// forgotten.
			unavailableParts = new HashSet<CollectiblePart> (parts);
		}

		public IEnumerable<CollectiblePart> GetAvailableEquipment (
			LevelLoader.Level level, int difficulty) {
			return GetAvailableEquipment (level, difficulty,
				CollectiblePart.PartType.WEAPON,
				CollectiblePart.PartType.HEAD,
				CollectiblePart.PartType.BODY,
				CollectiblePart.PartType.ARM,
				CollectiblePart.PartType.LEG
			);
		}

		public IEnumerable<CollectibleWeapon> GetAvailableWeapons (
			LevelLoader.Level level, int difficulty) {
			return GetAvailableEquipment (level, difficulty,
				CollectiblePart.PartType.WEAPON
			).Cast<CollectibleWeapon> ();
		}

		public IEnumerable<CollectiblePart> GetBodyParts (
			LevelLoader.Level level, int difficulty) {
			return GetAvailableEquipment (level, difficulty,
				CollectiblePart.PartType.HEAD,
				CollectiblePart.PartType.BODY,
				CollectiblePart.PartType.ARM,
				CollectiblePart.PartType.LEG
			);
		}

		public IEnumerable<CollectiblePart> GetAvailableHeads (
			LevelLoader.Level level, int difficulty) {
			return GetAvailableEquipment (level, difficulty,
				CollectiblePart.PartType.HEAD
			);
		}

		public IEnumerable<CollectiblePart> GetAvailableBodies (
			LevelLoader.Level level, int difficulty) {
			return GetAvailableEquipment (level, difficulty,
				CollectiblePart.PartType.BODY
			);
		}

		public IEnumerable<CollectiblePart> GetAvailableArms (
			LevelLoader.Level level, int difficulty) {
			return GetAvailableEquipment (level, difficulty,
				CollectiblePart.PartType.ARM
			);
		}

		public IEnumerable<CollectiblePart> GetAvailableLegs (
			LevelLoader.Level level, int difficulty) {
			return GetAvailableEquipment (level, difficulty,
				CollectiblePart.PartType.LEG
			);
		}

		public IEnumerable<CollectiblePart> GetAvailableEquipment (
			LevelLoader.Level level, int difficulty,
			params CollectiblePart.PartType[] types) {
			// A part passes only if every condition holds: it is not unavailable, its DangerLevel
			// is at most difficulty (DangerLevel 3 is rejected at difficulty 2), CanSpawnInLevel
			// accepts level, its own IsUnlocked flag is set as well as its membership in this
			// locker, and its partType passes pbUtil.Contains against types.
			return unlockedParts.Where ((CollectiblePart part) => {
				return !IsUnavailable (part) &&
					part.DangerLevel <= difficulty &&
					part.CanSpawnInLevel (level) &&
					part.IsUnlocked &&
					pbUtil.Contains<CollectiblePart.PartType> (types,
						part.partType);
			});
		}
	}
}
