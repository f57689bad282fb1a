/*
 * Runs a configured event. If the current player's character does not allow the chosen
 * restriction, it either completes at once with Success or runs the event and skips it
 * immediately.
 */
using SimpleRx;
using Sequences;
using UnityEngine;

namespace Cinematics.Events.Custom {
	/// <summary>Skip a timed event if the relevant character can't play it.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Skip event if player cannot play the selected content")]
	public class CharacterSkippingEvent : CharacterConditionalEvent {
		[SerializeField] private IEventProxy eventToPlay;
		private bool skipping = false;

		public override bool RunIfSkipping { get { return true; } }

		protected override void Execute() {
			bool skip = !IsConditionMet;

			// When the condition fails and the child cannot run while skipping, the child is never
			// started. A non-timed child is run normally in every other case.
			if (skip && !eventToPlay.Result.RunIfSkipping) {
				Complete(TerminationState.Success);
			} else if (eventToPlay.Result is ITimedEvent) {
				ITimedEvent timedEvent = (ITimedEvent)eventToPlay.Result;
				RunTimedEvent(timedEvent, skip);
			} else {
				RunFireAndForgetEvent(eventToPlay.Result);
			}
		}

		private void RunTimedEvent(ITimedEvent timedEvent, bool skip) {
			timedEvent.WhenComplete.Subscribe(new AnonymousObserver<TimedEventComplete>(tec => {
				Complete(tec.Termination);
			}));
			timedEvent.Run();
			// Skip is issued after Run so the child is already running when told to skip. The
			// skipping flag in DoSkip keeps the child from being skipped twice.
			if (skip) {
				Skip();
			}
		}

		private void RunFireAndForgetEvent(IEvent ev) {
			ev.Run();
			Complete(TerminationState.Success);
		}

		protected override void DoSkip() {
			if (!skipping && eventToPlay.Result is ITimedEvent) {
				skipping = true;
				ITimedEvent timedEvent = (ITimedEvent)eventToPlay.Result;
				timedEvent.Skip();
			}
		}
	}
}
