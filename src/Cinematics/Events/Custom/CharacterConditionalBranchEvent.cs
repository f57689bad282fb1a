/*
 * Chooses between two configured events based on whether the current player's character allows the
 * restriction set in the inspector. Timed events pass their termination through, other events
 * complete with Success at once, and a missing branch completes with Success. The choice is cached
 * on first use.
 */
using Cinematics.Events.Containers;
using SimpleRx;
using Sequences;
using UnityEngine;

namespace Cinematics.Events.Custom {
	/// <summary>Play and event depending on whether the character can play it or not.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Branch depending on whether character can play the selected content")]
	public class CharacterConditionalBranchEvent : CharacterConditionalEvent {
		[SerializeField] private IEventProxy eventIfPlayable;
		[SerializeField] private IEventProxy eventIfNotPlayable;
		private bool eventSelected = false;
		private IEvent eventToPlay;

		/// <summary>
		/// The condition is evaluated once, and later changes to the character do not change the
		/// cached choice.
		/// </summary>
		private IEvent EventToPlay {
			get {
				if (!eventSelected) {
					eventToPlay = ChooseEvent();
					eventSelected = true;
				}
				return eventToPlay;
			}
		}

		private IEvent ChooseEvent() {
			if (IsConditionMet) {
				return eventIfPlayable == null ? null : eventIfPlayable.Result;
			} else {
				return eventIfNotPlayable == null ? null : eventIfNotPlayable.Result;
			}
		}

		public override bool RunIfSkipping { get { return true; } }

		protected override void Execute() {
			if (EventToPlay == null) {
				Complete(TerminationState.Success);
			} else if (EventToPlay is ITimedEvent) {
				RunTimedEvent((ITimedEvent)EventToPlay);
			} else {
				RunFireAndForgetEvent(EventToPlay);
			}
		}

		private void RunTimedEvent(ITimedEvent timedEvent) {
			// Completion mirrors the child's termination state.
			timedEvent.WhenComplete.Subscribe(new AnonymousObserver<TimedEventComplete>(tec => {
				Complete(tec.Termination);
			}));
			timedEvent.Run();
		}

		private void RunFireAndForgetEvent(IEvent ev) {
			ev.Run();
			Complete(TerminationState.Success);
		}

		protected override void DoSkip() {
			// The skip is forwarded only when the chosen child is a timed event.
			if (EventToPlay is ITimedEvent) {
				ITimedEvent timedEvent = (ITimedEvent)EventToPlay;
				timedEvent.Skip();
			}
		}
	}
}
