/*
 * Timed, skippable event with a set duration and a stream of duration changes.
 */
using SimpleRx;

namespace Sequences
{
    public interface IFixedTimeEvent : IEvent, ISkippable, ITimedEvent
    {
        float Duration { get; }

        IObservable<FixedTimeEventDurationChange> WhenDurationChanged { get; }
    }
}
