/*
 * Creates one instance of each configured prefab at the parent's position and rotation, then
 * attaches it under that parent.
 */
using Cinematics.Events;
using UnExt;
using UnityEngine;

namespace Cinematics.Events.Custom {
	/// <summary>Instantiate a set of prefabs.</summary>
	[AddComponentMenu("Heart&Slash/Sequence/Event: instantiate game objects")]
	public class InstantiatePrefabEvent : EventBehaviour {
		[SerializeField] private GameObject[] toInstantiate;
		[SerializeField] private Transform parent;

		public override bool RunIfSkipping { get { return true; } }

		public override void Run() {
			for (int i = 0; i < toInstantiate.Length; i++) {
				GameObject thingy = this.Instantiate(toInstantiate[i], parent.position, parent.rotation);
				// Assigning transform.parent keeps the world pose just applied, not the local one.
				thingy.transform.parent = parent;
			}
		}
	}
}
