using System;
using UnityEngine;
using Sequences;
using SimpleRx;

namespace Cinematics.Events
{
    /// <summary>
    /// Run a take and complete when that take completes.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Step: run a take")]
    public class EventStep : TimedEventBehaviour
    {
        [SerializeField]
        IEventProxy takeToRun;

        /// <summary>
        /// Use to cancel the subscription to the other step.
        /// </summary>
        IDisposable unsubscriber;

        IEvent TakeToRun
        {
            get { return takeToRun.Result; }
        }

        public override bool RunIfSkipping
        {
            // Mirrors the wrapped take, so the step is skipped exactly when its take would be.
            get { return TakeToRun.RunIfSkipping; }
        }

        protected override void Execute()
        {
            // Timed takes complete this step only when they report completion; other takes count
            // as done as soon as Run returns.
            if (TakeToRun is ITimedEvent)
            {
                var timedEvent = (ITimedEvent)TakeToRun;
                Debug.Log(string.Format("Running timed event '{0}' from step '{1}'", TakeToRun, name));
                // Subscribes before Run because a timed event may complete synchronously within
                // Run.
                unsubscriber = timedEvent.WhenComplete.Subscribe(OnNext);
                TakeToRun.Run();
            }
            else
            {
                Debug.Log(string.Format("Running take '{0}'", TakeToRun));
                TakeToRun.Run();
                // Untimed takes have no completion signal, so success is reported immediately.
                Complete(Sequences.TerminationState.Success);
            }
        }

        protected override void DoSkip()
        {
            // Takes that cannot be skipped are left alone, and this step then completes only when
            // they finish.
            if (TakeToRun is ISkippable)
            {
                ((ISkippable)TakeToRun).Skip();
            }
        }

        /// <summary>
        /// Executed when the step's timed event completes and is used to mirror the step's state to the event 
        /// behaviour/simple behaviour.
        /// </summary>
        /// <param name="next">The complete event from the timed event inside the step.</param>
        public void OnNext(TimedEventComplete next)
        {
            // The null check makes completion happen once: later notifications after disposal are
            // ignored.
            if (unsubscriber != null)
            {
                unsubscriber.Dispose();
                unsubscriber = null;
                Complete(next.Termination);
            }
        }
    }
}
