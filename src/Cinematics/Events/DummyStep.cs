/*
 * Placeholder timed event that reports success the moment it runs; it never reports itself
 * running, does nothing when skipped, and is not run while skipping.
 */
using Sequences;
using SimpleRx.Subjects;

namespace Cinematics.Events
{
    public class DummyStep : IEvent, ITimedEvent, ISkippable
    {
        ISubject<TimedEventComplete> subject = new Subject<TimedEventComplete>();

        public bool RunIfSkipping { get { return false; } }
        public bool Running { get { return false; } }

        public void Run()
        {
            // Completion is pushed synchronously inside Run, so only observers already subscribed
            // to WhenComplete see it.
            subject.OnNext(new TimedEventComplete(this, TerminationState.Success));
        }

        public void Skip()
        {
        }

        public SimpleRx.IObservable<TimedEventComplete> WhenComplete
        {
            get { return subject; }
        }

        public TerminationState Termination { get { return TerminationState.Success; } }
    }
}
