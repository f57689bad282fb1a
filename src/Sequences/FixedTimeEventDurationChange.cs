namespace Sequences
{
    /// <summary>
    /// What a fixed time event reports through WhenDurationChanged: the event and its new
    /// duration.
    /// </summary>
    public struct FixedTimeEventDurationChange
    {
        public FixedTimeEventDurationChange(IFixedTimeEvent ev, float duration)
            : this()
        {
            this.Event = ev;
            this.Duration = duration;
        }

        public IFixedTimeEvent Event { get; private set; }

        public float Duration { get; private set; }
    }
}
