/*
 * Base for events that take time. Run marks the event as running and calls Execute, and Skip
 * reaches DoSkip only while it is running. Complete clears the flag and publishes a
 * TimedEventComplete with its termination state to WhenComplete subscribers, so an event that
 * never calls Complete stays running and publishes nothing.
 */
using System;
using UnityEngine;
using Sequences;
using SimpleRx;
using SimpleRx.Subjects;

namespace Cinematics.Events
{
    public abstract class TimedEventBehaviour : EventBehaviour, IEvent, ISkippable, ITimedEvent
    {
        private bool running;
        private ISubject<TimedEventComplete> whenCompleteSubject = new Subject<TimedEventComplete>();

        public bool Running
        {
            get { return running; }
            private set { running = value; }
        }

        /// <summary>
        /// Running is set before Execute, so a Complete call made inside Execute still leaves the
        /// event marked as not running.
        /// </summary>
        public sealed override void Run()
        {
            Running = true;
            Execute();
        }

        protected abstract void Execute();

        public void Skip()
        {
            // Skipping an event that has finished or has not started does nothing.
            if (Running) DoSkip();
        }

        protected abstract void DoSkip();

        public SimpleRx.IObservable<TimedEventComplete> WhenComplete
        {
            get { return whenCompleteSubject; }
        }

        protected void Complete(TerminationState termination)
        {
            Running = false;
            whenCompleteSubject.OnNext(new TimedEventComplete(this, termination));
        }
    }
}
