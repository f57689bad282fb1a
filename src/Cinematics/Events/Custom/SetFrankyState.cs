/*
 * Finds the first active Boss1_2_Enemy in the scene and sets it to the configured enemy state.
 * This runs instantly and also during skips.
 */
using Sequences;
using UnityEngine;

namespace Cinematics.Events.Custom {
	/// <summary>Set Frank-Y to a state he owns.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Set Frank-Y owned state")]
	public class SetFrankyState : EventBehaviour {
		[SerializeField] private EnemyState.StateType state;

		public override bool RunIfSkipping { get { return true; } }

		public override void Run() {
			Boss1_2_Enemy frankie = GameObject.FindObjectOfType<Boss1_2_Enemy>();
			frankie.SetState(state);
		}
	}
}
