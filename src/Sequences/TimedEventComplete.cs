namespace Sequences
{
    /// <summary>
    /// What a timed event reports through WhenComplete: which event ended, and how.
    /// </summary>
    public struct TimedEventComplete
    {
        public TimedEventComplete(ITimedEvent ev, TerminationState termination)
            : this()
        {
            this.Event = ev;
            this.Termination = termination;
        }

        public ITimedEvent Event { get; private set; }

        public TerminationState Termination { get; private set; }
    }
}
