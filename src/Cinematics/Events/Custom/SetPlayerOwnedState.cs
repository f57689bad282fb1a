using Sequences;
using UnityEngine;

namespace Cinematics.Events.Custom {
	/// <summary>Run a character state command... eg freezing the player if a cinematic wants to control it.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Set one of the player's states")]
	public class SetPlayerOwnedState : EventBehaviour {
		[SerializeField] private CharacterState.StateType state = CharacterState.StateType.WALK;

		public override bool RunIfSkipping { get { return true; } }

		public override void Run() {
			// Applies to the player registered on Level_Controller at run time.
			Level_Controller.player.SetState(state);
		}
	}
}
