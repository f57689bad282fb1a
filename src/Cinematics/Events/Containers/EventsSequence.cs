using Assets.IUnified;
using SimpleRx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cinematics.Events.Containers
{
	public class EventsSequence : TimedEventBehaviour 
	{
		//	-------
		//	 Props
		//	-------
		
		public override bool RunIfSkipping
		{
			get 
			{
				return true;
			}
		}
		
		private IList<Sequences.IEvent> Events
		{
			get
			{
				if (events == null)
				{
					var eventsEnumerable = from sequenceEvent in sequenceEvents
										   select sequenceEvent == null ? null : sequenceEvent.Result;

					this.events = new List<Sequences.IEvent>(eventsEnumerable);
				}
				
				return events;
			}
			set
			{
				this.events = new List<Sequences.IEvent>(value);
				this.sequenceEvents = events.ToContainerList<IEventProxy, Sequences.IEvent>();
			}
		}
		
		private bool Skipping
		{
			get
			{
				return skipping;
			}
			set
			{
				this.skipping = value;
			}
		}
		
		//	----------
		//	 Overrides
		//	----------
		
		protected override void Execute()
		{
			if (this.unsubscriber != null)
			{
				throw new InvalidOperationException(
					"Cannot run the sequence while it is still executing.");
			}
			if (this.Events.Count == 0)
			{
				this.Complete(Sequences.TerminationState.Success);
				return;
			}
			
			this.currentEvent = 0;
			this.RunNextEvents();
		}
		
		protected override void DoSkip()
		{
			Skipping = true;
			
			if (skippable != null)
			{
				skippable.Skip();
			}
		}
		
		public void OnNext(Sequences.TimedEventComplete finished)
		{
			if (this.unsubscriber != null)
			{
				this.unsubscriber.Dispose();
				this.unsubscriber = null;
				this.skippable = null;
				
				if (finished.Termination == Sequences.TerminationState.Success)
				{
					++currentEvent;
					if (currentEvent >= this.Events.Count)
					{
						Complete(Sequences.TerminationState.Success);
						return;
					}
					RunNextEvents();
				}
				else
				{
					this.Complete(finished.Termination);
				}
			}
		}
		
		private void RunNextEvents()
		{
			do
			{
				Sequences.IEvent nextEvent = this.Events[currentEvent];
				if (!Skipping || nextEvent.RunIfSkipping)
				{
					if (nextEvent is Sequences.ITimedEvent)
					{
						this.RunTimedEvent(nextEvent as Sequences.ITimedEvent);
						return;
					}
					nextEvent.Run();
				}
				++currentEvent;
			}
			while (currentEvent < this.Events.Count);

			if (currentEvent >= this.Events.Count)
			{
				Complete(Sequences.TerminationState.Success);
			}
		}

		private void RunTimedEvent(Sequences.ITimedEvent timedEvent)
		{
			this.unsubscriber = timedEvent.WhenComplete.Subscribe(OnNext);
			timedEvent.Run();
			
			if (Skipping)
			{
				timedEvent.Skip();
			}
			else
			{
				this.skippable = timedEvent;
			}
		}
		
		//	---------
		//	 Members
		//	---------
		
		[SerializeField]
		private List<IEventProxy> sequenceEvents;
		
		private List<Sequences.IEvent> events;
		
		private IDisposable unsubscriber;
		private Sequences.ITimedEvent skippable;
		
		private int currentEvent;
		private bool skipping;
	}
}
