/*
 * Picks one of four configured events based on the current player's character type and runs it. A
 * timed event's termination becomes this event's result, while any other event runs and then
 * completes with Success at once. The choice is made on first access and cached, so Execute and
 * DoSkip act on the same event.
 */
using Cinematics.Events.Containers;
using SimpleRx;
using Sequences;
using UnityEngine;

namespace Cinematics.Events.Custom {
	/// <summary>Play an event determined by the selected character</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Branch on character playing")]
	public class CharacterBranchEvent : TimedEventBehaviour {
		[SerializeField] private IEventProxy heartEvent;
		[SerializeField] private IEventProxy slashEvent;
		[SerializeField] private IEventProxy ninjaEvent;
		[SerializeField] private IEventProxy dogEvent;
		private bool eventSelected = false;
		private IEvent eventToPlay;

		public override bool RunIfSkipping { get { return true; } }

		/// <summary>
		/// The choice is cached after the first read, even when it is null, and the character is
		/// not checked again on later runs.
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
			Telly_Controller player = Level_Controller.player.CharacterPart;
			switch (player.Character) {
				case Telly_Controller.CharacterType.Heart:
					return heartEvent == null ? null : heartEvent.Result;
				case Telly_Controller.CharacterType.Slash:
					return slashEvent == null ? null : slashEvent.Result;
				case Telly_Controller.CharacterType.Ronin:
					return ninjaEvent == null ? null : ninjaEvent.Result;
				// Any character type not listed above also falls back to the dog event.
				case Telly_Controller.CharacterType.Husky:
				default:
					return dogEvent == null ? null : dogEvent.Result;
			}
		}

		protected override void Execute() {
			// A missing branch completes immediately with Success.
			if (EventToPlay == null) {
				Complete(TerminationState.Success);
			} else if (EventToPlay is ITimedEvent) {
				ITimedEvent timedEvent = (ITimedEvent)EventToPlay;
				RunTimedEvent(timedEvent);
			} else {
				RunFireAndForgetEvent(EventToPlay);
			}
		}

		private void RunTimedEvent(ITimedEvent timedEvent) {
			// The chosen child's termination state is passed through unchanged.
			timedEvent.WhenComplete.Subscribe(new AnonymousObserver<TimedEventComplete>(tec => {
				Complete(tec.Termination);
			}));
			timedEvent.Run();
		}

		private void RunFireAndForgetEvent(IEvent ev) {
			ev.Run();
			Complete(TerminationState.Success);
		}

		/// <summary>
		/// Only a timed child can be skipped, because a fire-and-forget child has already completed
		/// by the time Execute returns.
		/// </summary>
		protected override void DoSkip() {
			if (EventToPlay is ITimedEvent) {
				ITimedEvent timedEvent = (ITimedEvent)EventToPlay;
				timedEvent.Skip();
			}
		}
	}
}
