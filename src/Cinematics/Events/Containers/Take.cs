/*
 * Runs a list of child events on a timeline. Each entry pairs an event with a start offset, and a
 * coroutine starts each one once that many seconds have passed since the run began. It then waits
 * for every started timed child to report completion before completing itself with a combined
 * termination state. The editor operations add and remove entries and keep the list sorted by
 * start time, sorting again whenever an entry reports a changed start. The completion
 * subscriptions and the skippable set are shared between the coroutine and OnEventComplete.
 * Skipping ends the waits, starts only children that run while skipping, and calls Skip on the
 * timed children collected for skipping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinematics.Events.Containers;
using QuavoVio.Extensions;
using SimpleRx;
using Sequences;
using UnityEngine;

namespace Cinematics.Events.Containers {
	/// <summary>Base game time plugin for synchronizing a series of actions</summary>
	[AddComponentMenu("Heart&Slash/Takes/Base take")]
	public class Take : TimedEventBehaviour, ITimedEvent, ITake {
		/// <summary>
		/// Combined result of the current run. Execute resets it to Success, and OnEventComplete
		/// lowers it.
		/// </summary>
		private TerminationState composedTermination = TerminationState.Success;

		[SerializeField] private List<TakeEvent> events = new List<TakeEvent>();
		/// <summary>
		/// Holds one start-time subscription per entry added through AddEventUnsorted. It is
		/// disposed when that entry is removed or the take is destroyed.
		/// </summary>
		private Dictionary<TakeEvent, IDisposable> startChangedUnsubscribers = new Dictionary<TakeEvent, IDisposable>();

		#region Complete management
		/// <summary>
		/// Timed children started in the current run that have not yet completed. The coroutine's
		/// final wait lasts until this map is empty.
		/// </summary>
		private Dictionary<ITimedEvent, IDisposable> completeUnsubscribers = new Dictionary<ITimedEvent, IDisposable>();
		/// <summary>
		/// Timed children the coroutine has reached that have neither been skipped nor completed.
		/// </summary>
		private HashSet<ITimedEvent> skippables = new HashSet<ITimedEvent>();
		#endregion

		private IList<TakeEvent> NonNullEvents {
			get {
				// Entries whose Event is null are left out, and a new list is built on every read,
				// so callers can sort it without touching events.
				IEnumerable<TakeEvent> enumerable = events.Where(ev => ev.Event != null);
				return new List<TakeEvent>(enumerable);
			}
		}

		#region event sorting and unexpected variable changes
		public void OnEventStartChanged(EventStartChange next) {
			SortEvents();
		}

		/// <summary>
		/// Completions from events not registered in the current run are ignored. The first
		/// non-Success result replaces Success, and Cancelled overrides anything. For example, a
		/// state X followed by Cancelled gives Cancelled, while Cancelled followed by X stays
		/// Cancelled.
		/// </summary>
		public void OnEventComplete(TimedEventComplete next) {
			if (completeUnsubscribers.ContainsKey(next.Event)) {
				IDisposable unsubscriber = completeUnsubscribers[next.Event];
				completeUnsubscribers.Remove(next.Event);
				// The entry is removed from the map first, so the wait loop in Execution can end
				// once the last timed child has completed.
				unsubscriber.Dispose();
				skippables.Remove(next.Event);

				if (composedTermination == TerminationState.Success && next.Termination != TerminationState.Success) {
					composedTermination = next.Termination;
				} else if (next.Termination == TerminationState.Cancelled) {
					composedTermination = next.Termination;
				}
			}
		}
		#endregion

		#region editor operations
		public void RemoveEvent(IEvent removedEvent) {
			if (removedEvent == null) {
				throw new ArgumentNullException("removedEvent");
			}

			// Matches entries by the wrapped event and skips null entries. An event that is not in
			// the take is ignored.
			TakeEvent toRemove = events.SingleOrDefault(ev => ev != null && ev.Event == removedEvent);
			if (toRemove == null) {
				return;
			}

			events.Remove(toRemove);
			IDisposable startUnsubscriber;
			if (startChangedUnsubscribers.TryGetValue(toRemove, out startUnsubscriber)) {
				startUnsubscriber.Dispose();
				startChangedUnsubscribers.Remove(toRemove);
			}
		}

		/// <summary>
		/// Bulk adds start every event at offset 0 and sort once at the end, not after each insert.
		/// </summary>
		public void AddEvents(IEnumerable<IEvent> newEvents) {
			foreach (IEvent ev in newEvents) {
				AddEventUnsorted(ev, 0);
			}
			SortEvents();
		}

		public void AddEvents(Dictionary<IEvent, float> newEvents) {
			foreach (KeyValuePair<IEvent, float> pair in newEvents) {
				AddEventUnsorted(pair.Key, pair.Value);
			}
			SortEvents();
		}

		public void AddEvent(IEvent newEvent) {
			AddEvent(newEvent, 0);
		}

		public void AddEvent(IEvent newEvent, float startTime) {
			AddEventSorted(newEvent, startTime);
		}

		private void AddEventSorted(IEvent newEvent, float startTime) {
			AddEventUnsorted(newEvent, startTime);
			SortEvents();
		}

		private void AddEventUnsorted(IEvent newEvent, float startTime) {
			// Null events and negative offsets are rejected before anything is changed, so a
			// failed add leaves both the list and the subscription map as they were.
			if (newEvent == null) {
				throw new ArgumentNullException("newEvent");
			}
			if (startTime < 0) {
				throw new ArgumentOutOfRangeException("startTime", "Must be 0 or larger");
			}

			TakeEvent takeEvent = new TakeEvent(newEvent, startTime);
			events.Add(takeEvent);
			// Any later start-time change on this entry sorts the whole list again through
			// OnEventStartChanged.
			startChangedUnsubscribers.Add(takeEvent, takeEvent.WhenStartTimeChanged.Subscribe(OnEventStartChanged));
		}
		#endregion

		private void SortEvents() {
			// Replaces the list with a stably sorted copy, so entries with equal keys keep their
			// insertion order.
			events = new List<TakeEvent>(events.StableSort(TakeEventSorting));
		}

		/// <summary>
		/// Compares start times truncated to whole milliseconds, so 0.5004 s and 0.5009 s both
		/// become 500 and keep their order. Null entries sort after non-null ones.
		/// </summary>
		private int TakeEventSorting(TakeEvent a, TakeEvent b) {
			if (a != null && b != null) {
				return (int)(a.StartTime * 1000f) - (int)(b.StartTime * 1000f);
			}
			if (a == null) {
				return 1;
			}
			if (b == null) {
				return -1;
			}
			return 0;
		}

		protected override void Execute() {
			// Unity cannot start coroutines on an inactive object, so the take logs a warning and
			// returns without completing.
			if (!gameObject.activeInHierarchy) {
				Debug.LogWarning("Tried running disabled take " + gameObject.name + "." + name, gameObject);
				return;
			}

			IList<TakeEvent> nonNullEvents = NonNullEvents;
			// The run uses a sorted snapshot, so editor changes to events during the run do not
			// affect it.
			List<TakeEvent> eventsToRun = new List<TakeEvent>(nonNullEvents.StableSort(TakeEventSorting));
			Skipping = false;
			composedTermination = TerminationState.Success;

			StartCoroutine(Execution(eventsToRun));
		}

		private bool skipping = false;

		private bool Skipping {
			get { return skipping; }
			set { skipping = value; }
		}

		public override bool RunIfSkipping { get { return true; } }

		protected override void DoSkip() {
			Skipping = true;
		}

		private IEnumerator Execution(IList<TakeEvent> eventsToRun) {
			// Subscriptions left over from an earlier run would stop the final wait from ending,
			// so they are disposed and cleared with a warning.
			if (completeUnsubscribers.Count > 0) {
				Debug.LogWarning("Registered for timed events completion before running!");
				foreach (IDisposable disposable in completeUnsubscribers.Values) {
					disposable.Dispose();
				}
				completeUnsubscribers.Clear();
			}

			// Offsets are measured in scaled game time from the coroutine's start. For example, an
			// entry at 2.5 starts on the first frame where Time.time reaches baseTime + 2.5.
			float baseTime = Time.time;
			for (int i = 0; i < eventsToRun.Count; i++) {
				TakeEvent ev = eventsToRun[i];
				float startTime = baseTime + ev.StartTime;
				// Once Skipping is set, every remaining wait ends at once, and later entries are
				// handled in the same frame.
				while (Time.time < startTime && !Skipping) {
					yield return null;
				}

				ITimedEvent timedEvent = ev.Event as ITimedEvent;
				// While skipping, children that do not run while skipping are not started. Timed
				// ones are still added to skippables below.
				if (!Skipping || ev.Event.RunIfSkipping) {
					if (timedEvent != null) {
						// The subscription is made before Run, so a completion raised during Run
						// is already routed to OnEventComplete.
						completeUnsubscribers.Add(timedEvent, timedEvent.WhenComplete.Subscribe(OnEventComplete));
					}
					ev.Event.Run();
				}

				if (timedEvent != null) {
					skippables.Add(timedEvent);
				}
			}

			// This loop yields at least one frame and repeats until every started timed child has
			// completed. Skips are sent on every pass, so a skip requested after all entries have
			// started still reaches the children.
			do {
				if (Skipping) {
					// Iterates over a copy because the loop removes entries from skippables.
					HashSet<ITimedEvent> toSkip = new HashSet<ITimedEvent>(skippables);
					foreach (ITimedEvent skippable in toSkip) {
						skippable.Skip();
						skippables.Remove(skippable);
					}
				}
				yield return null;
			} while (completeUnsubscribers.Count > 0);
			skippables.Clear();

			Complete(composedTermination);
		}

		/// <summary>
		/// Disposes every subscription so that children and entries stop calling into this take,
		/// then stops the coroutine if a run is in progress.
		/// </summary>
		private void OnDestroy() {
			IEnumerable<IDisposable> disposables = completeUnsubscribers.Values.Concat(startChangedUnsubscribers.Values);
			foreach (IDisposable toDispose in disposables) {
				toDispose.Dispose();
			}
			completeUnsubscribers.Clear();
			startChangedUnsubscribers.Clear();
			skippables.Clear();

			if (Running) {
				StopAllCoroutines();
			}
		}
	}
}
