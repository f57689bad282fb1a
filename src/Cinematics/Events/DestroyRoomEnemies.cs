/*
 * Finds the Room_Controller through GetComponentInAncestor and destroys the game object of each
 * Enemy_CharacterController returned from under it.
 */
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events {
	/// <summary>Destroy all enemies within the given room.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Destroy Enemies In Room")]
	public class DestroyRoomEnemies : EventBehaviour {
		public override bool RunIfSkipping { get { return true; } }

		public override void Run() {
			Room_Controller room = this.GetComponentInAncestor<Room_Controller>();
			// Without an argument, GetComponentsInChildren skips inactive objects, so disabled
			// enemies are not destroyed.
			Enemy_CharacterController[] enemies = room.GetComponentsInChildren<Enemy_CharacterController>();
			for (int i = 0; i < enemies.Length; i++) {
				Destroy(enemies[i].gameObject);
			}
		}
	}
}
