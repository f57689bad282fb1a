/*
 * When run, destroys the game object of the Enemy_CharacterController that GetComponentInAncestor
 * finds from this component.
 */
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events {
	/// <summary>Destroy an enemy that relates to this component.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Destroy Enemy in hierarchy")]
	public class DestroyParentEnemy : EventBehaviour {
		public override bool RunIfSkipping { get { return true; } }

		public override void Run() {
			Destroy(this.GetComponentInAncestor<Enemy_CharacterController>().gameObject);
		}
	}
}
