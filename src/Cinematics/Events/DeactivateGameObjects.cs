/*
 * Deactivates every configured object in one frame, then completes with Success one frame later
 * from a coroutine.
 */
using System.Collections;
using Cinematics.Events.Containers;
using SimpleRx;
using Sequences;
using UnityEngine;

namespace Cinematics.Events {
	/// <summary>Deactivate a set of game objects.</summary>
	[AddComponentMenu("Heart&Slash/Sequence/Event: deactivate game objects")]
	public class DeactivateGameObjects : TimedEventBehaviour {
		[SerializeField] private GameObject[] toActivate;

		public override bool RunIfSkipping { get { return true; } }

		protected override void Execute() {
			StartCoroutine(Execution());
		}

		protected override void DoSkip() {
			// Already at max speed.
		}

		private IEnumerator Execution() {
			for (int i = 0; i < toActivate.Length; i++) {
				toActivate[i].SetActive(false);
			}
			// Completion is delayed one frame after the deactivation.
			yield return null;
			Complete(TerminationState.Success);
		}

		private void OnDestroy() {
			// Stops the coroutine if the object is destroyed before completion.
			if (Running) {
				StopAllCoroutines();
			}
		}
	}
}
