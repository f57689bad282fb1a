/*
 * Hands out instantiated clones of collectible parts chosen from an EquipmentLocker, and marks
 * each chosen source part unavailable so this provider does not pick it again. The constructor
 * keeps an untouched snapshot of the given locker and works on a second copy, which Reset rebuilds
 * from the snapshot. Candidates go to RandomSelector with an int from CalculatePartWeight that
 * shrinks as a part's pickup count grows. Each picking method logs a warning and returns null when
 * no candidate remains.
 */
using System.Linq;
using QuavoVio;
using UnityEngine;

namespace GameFlow.Equipment {
	public class EquipmentProvider {
		private EquipmentLocker sourceLocker;
		private EquipmentLocker locker;
		/// <summary>
		/// Both lockers are copies, so picks made here never change the caller's locker, and
		/// sourceLocker itself is never modified.
		/// </summary>
		public EquipmentProvider (EquipmentLocker locker) {
			sourceLocker = new EquipmentLocker (locker);
			this.locker = new EquipmentLocker (sourceLocker);
		}

		public EquipmentLocker GetLocker () {
			return locker;
		}

		public void Reset () {
			// Discards every pick made since construction or since the last Reset.
			locker = new EquipmentLocker (sourceLocker);
		}

		public CollectibleWeapon GetWeapon (
			LevelLoader.Level level , int difficulty) {
			return GetMatchingWeapon (level, difficulty, _ => true);
		}

		public CollectibleWeapon GetPrimaryWeapon (LevelLoader.Level level , 
			int difficulty) {
			return GetMatchingWeapon (level, difficulty, w => w.IsPrimary);
		}

		public CollectibleWeapon GetSecondaryWeapon (LevelLoader.Level level , 
			int difficulty) {
			return GetMatchingWeapon (level, difficulty, w => !w.IsPrimary);
		}

		private CollectibleWeapon GetMatchingWeapon (LevelLoader.Level level,
			int difficulty, System.Func<CollectibleWeapon, bool> predicate) {
			// The Cast inside GetAvailableWeapons requires every WEAPON-type part to be a
			// CollectibleWeapon; predicate then narrows the candidates by IsPrimary.
			var availableWeapons = locker.GetAvailableWeapons (level, difficulty)
				.Where (weapon => predicate (weapon));

			if (!availableWeapons.Any ()) {
				Debug.LogWarning ("No weapon left to spawn");
				return null;
			}
			var selector = RandomSelector
				.CreateIntSelector (availableWeapons, 
					p => CalculatePartWeight (p));
			CollectibleWeapon part = selector.Select ();
			// The source part is marked unavailable, not the clone, so later calls on this
			// provider skip it until Reset.
			locker.MakeUnavailable (part);
			return Object.Instantiate (part);
		}

		public CollectiblePart GetEquipment (LevelLoader.Level level,
			int difficulty) {
			return GetEquipment (level, difficulty,
				CollectiblePart.PartType.WEAPON,
				CollectiblePart.PartType.HEAD,
				CollectiblePart.PartType.BODY,
				CollectiblePart.PartType.ARM,
				CollectiblePart.PartType.LEG
			);
		}

		public CollectiblePart GetBodyPart (LevelLoader.Level level,
			int difficulty) {
			return GetEquipment (level, difficulty,
				CollectiblePart.PartType.HEAD,
				CollectiblePart.PartType.BODY,
				CollectiblePart.PartType.ARM,
				CollectiblePart.PartType.LEG
			);
		}

		public CollectiblePart GetHead (LevelLoader.Level level, int difficulty) {
			return GetEquipment (level, difficulty,
				CollectiblePart.PartType.HEAD
			);
		}

		public CollectiblePart GetBody (LevelLoader.Level level, int difficulty) {
			return GetEquipment (level, difficulty,
				CollectiblePart.PartType.BODY
			);
		}

		public CollectiblePart GetArms (LevelLoader.Level level, int difficulty) {
			return GetEquipment (level, difficulty,
				CollectiblePart.PartType.ARM
			);
		}

		public CollectiblePart GetLegs (LevelLoader.Level level, int difficulty) {
			return GetEquipment (level, difficulty,
				CollectiblePart.PartType.LEG
			);
		}

		public CollectiblePart GetEquipment (LevelLoader.Level level, 
			int difficulty, params CollectiblePart.PartType[] types) {
			var availableEquipment = locker.GetAvailableEquipment (level,
				difficulty, types);

			var selector = RandomSelector
				.CreateIntSelector (availableEquipment, 
					p => CalculatePartWeight (p));
			
			// Returns null when no part of the requested types passes the locker filters;
			// PartSpawnerHub treats null as an exhausted provider.
			if (selector.IsEmpty) {
				Debug.LogWarning ("No equipment left to spawn");
				return null;
			}
			
			CollectiblePart part = selector.Select ();
			locker.MakeUnavailable (part);
			
			return Object.Instantiate (part);			
		}

		private CollectiblePart GetMatchingEquipment (LevelLoader.Level level,
			int difficulty, System.Func<CollectiblePart, bool> predicate) {
			var availableParts = locker.GetAvailableEquipment (level, difficulty)
				.Where ((CollectiblePart part) => predicate (part));

			var selector = RandomSelector
				.CreateIntSelector (availableParts, 
					p => CalculatePartWeight (p));
			
			if (selector.IsEmpty) {
				Debug.LogWarning ("No equipment left to spawn");
				return null;
			}
			
			CollectiblePart part = selector.Select ();
			locker.MakeUnavailable (part);
			
			return Object.Instantiate (part);			
		}

		public CollectiblePart GetExternalEquipment (
			LevelLoader.Level level, int difficulty, 
			params CollectiblePart[] externalParts) {	
			// Candidates only need to be missing from the unavailable set; they need not be among
			// the locker's unlocked parts.
			var availableParts = externalParts.Where (part => 
				!locker.IsUnavailable (part) );

			var selector = RandomSelector
				.CreateIntSelector (availableParts, 
					p => CalculatePartWeight (p));
			
			if (selector.IsEmpty) {
				Debug.LogWarning ("No equipment left to spawn");
				return null;
			}

			CollectiblePart part = selector.Select ();
			locker.MakeUnavailable (part);

			return Object.Instantiate (part);			
		}

		public CollectiblePart GetExternalEquipmentNonExclusively (
			LevelLoader.Level level,
			int difficulty,
			params CollectiblePart[] externalParts) {	
			// Picks uniformly with Random.Range, whose int upper bound is exclusive (three parts
			// give an index from 0 to 2). It neither checks nor marks availability, so the same
			// part can come back.
			if (externalParts.Length == 0) {
				Debug.LogWarning ("No equipment provided to spawn");
				return null;
			}
				
			CollectiblePart part = 
				externalParts[Random.Range (0, externalParts.Length)];
			return Object.Instantiate (part);
		}

		private int CalculatePartWeight (CollectiblePart p) {
			// The weight is the square of 15 minus the pickup count, with the count capped at 14:
			// 0 pickups give 225, 5 give 100, and 14 or more give 1.
			int timesPickedUp = Mathf.Min (14, p.TimesPickedUp);
			int firstProduct = 15 - timesPickedUp;	
			return firstProduct * firstProduct;
		}
	}
}
