/*
 * Base for events that run one of two configured events depending on an abstract Condition, and
 * finish when the chosen event finishes. Subclasses supply only Condition.
 */
using UnityEngine;
using Sequences;
using SimpleRx;


namespace Cinematics.Events
{
	public abstract class SequenceFork : TimedEventBehaviour
	{
	    [SerializeField]private IEventProxy eventNo;
	    [SerializeField]private IEventProxy eventYes;
	        
		
		/// <summary>
		/// Read both in Execute and again in DoSkip, so a skip acts on whichever branch the
		/// condition picks at that moment.
		/// </summary>
		protected abstract bool Condition { get; }		
		
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		protected sealed override void Execute()
		{
			if(Condition)
			{
				RunEvent(eventYes.Result);
			}
			else
			{
				RunEvent(eventNo.Result);
			}
		}
		
		protected sealed override void DoSkip()
		{
			if(Condition)
			{
				SkipEvent(eventYes.Result);
			}
			else
			{
				SkipEvent(eventNo.Result);
			}
		}
		
		private void RunEvent(IEvent ev)
		{
			Debug.Log("Executing event "+ev.ToString(),this.gameObject);
			var tev = ev as ITimedEvent;
		
			if(tev != null)
			{
				// Subscribe before Run, so a timed branch that completes during Run still
				// completes the fork.
				tev.WhenComplete.Subscribe(new AnonymousObserver<TimedEventComplete>(tec => { Complete(tec.Termination);}));
			}
			
			ev.Run();
			
			// An untimed branch has done its work inside Run, so the fork completes straight away.
			if(!(tev != null))
			{
				this.Complete(TerminationState.Success);
			}
		}
		
		private void SkipEvent(IEvent ev)
		{
			// A branch that does not run on skip is not run again. It is still running from
			// Execute, so it is skipped, and its completion completes the fork.
			if(!ev.RunIfSkipping)
			{
				var started = ev as ITimedEvent;
				if(started != null)
				{
					started.Skip();
				}
				// Guards against a second Complete when the branch's own completion has already
				// ended the fork.
				if(Running)
				{
					Complete(TerminationState.Success);
				}
				return;
			}
			
			var tev = ev as ITimedEvent;
		
			if(tev != null)
			{
				tev.WhenComplete.Subscribe(new AnonymousObserver<TimedEventComplete>(tec =>
				{ 
					Complete(tec.Termination);
				}));
				
				// Run then Skip drives the branch straight to its end; its completion reaches the
				// fork through the subscription.
				tev.Run();
				tev.Skip();
			}
			else
			{
				ev.Run();
				Complete(TerminationState.Success);
			}
		}
	}
}
