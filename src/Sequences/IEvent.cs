/*
 * Runnable sequence event, with a flag for running even while skipping.
 */
namespace Sequences
{
    public interface IEvent
    {
        bool RunIfSkipping { get; }
        void Run();
    }
}
