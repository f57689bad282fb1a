/*
 * Timed event that holds other events, added with or without a start time, or removed.
 */
namespace Sequences
{
    public interface ITake : IEvent, ISkippable, ITimedEvent
    {
        void AddEvent(IEvent newEvent);

        void AddEvent(IEvent newEvent, float start);

        void RemoveEvent(IEvent removedEvent);
    }
}
