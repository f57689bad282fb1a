/*
 * Builds equipment providers from a list of spawnable parts, either fresh or leaving out the parts
 * a previous provider already marked unavailable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameFlow.Equipment {
	public static class EquipmentProviderFactory {
		public static EquipmentProvider BuildProvider(			
			IEnumerable<CollectiblePart> spawnableParts) {
			var locker = new EquipmentLocker (spawnableParts);
			return new EquipmentProvider (locker);
		}

		public static EquipmentProvider BuildProviderFromPrevious (
			IEnumerable<CollectiblePart> spawnableParts,
			EquipmentProvider other) {

			var unavailable = other.GetLocker ().GetUnavailableEquipment ();

			// The query is deferred, but the EquipmentLocker constructor copies it into a set
			// straight away.
			var validParts = from part in spawnableParts
				where !unavailable.Contains (part)
				select part;

			var locker = new EquipmentLocker (validParts);
			return new EquipmentProvider (locker);
		}
	}
}
