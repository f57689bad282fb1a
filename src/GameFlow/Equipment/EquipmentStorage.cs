/*
 * Component that exposes an inspector-set array of collectible parts as an IEnumerable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameFlow.Equipment {
	public class EquipmentStorage : MonoBehaviour {
		[SerializeField]
		private CollectiblePart[] unlockedEquipment;
		public IEnumerable<CollectiblePart> UnlockedEquipment {
			get { return unlockedEquipment; }
		}
	}
}
