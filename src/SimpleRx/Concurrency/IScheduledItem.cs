/*
 * Work item with a due time of generic type and an Invoke call.
 */
namespace SimpleRx.Concurrency
{
    public interface IScheduledItem<TAbsolute>
    {
        TAbsolute DueTime { get; }
        void Invoke();
    }
}
