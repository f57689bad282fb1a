using Sequences;
using UnityEngine;

namespace Cinematics.Events.Custom {
	/// <summary>Runs every enemy's state... eg all got frozen by a time stop!.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Set all enemies to owned state")]
	public class SetEnemiesOwnState : EventBehaviour {
		[SerializeField] private EnemyState.StateType state;

		public override bool RunIfSkipping { get { return true; } }

		public override void Run() {
			// Affects only active enemies in all loaded scenes, not just the current room.
			Enemy_CharacterController[] enemies = GameObject.FindObjectsOfType<Enemy_CharacterController>();
			foreach (Enemy_CharacterController enemy in enemies) {
				enemy.SetState(state);
			}
		}
	}
}
