/*
 * Event that reports whether it is running and publishes its completion.
 */
using SimpleRx;

namespace Sequences
{
    public interface ITimedEvent : IEvent, ISkippable
    {
        bool Running { get; }

        IObservable<TimedEventComplete> WhenComplete { get; }
    }
}
