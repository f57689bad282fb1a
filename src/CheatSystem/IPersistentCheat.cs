/*
 * Cheat that keeps an on or off state and publishes each change to it.
 */
using SimpleRx;

namespace CheatSystem
{
    public interface IPersistentCheat : ICheat
    {
        bool IsActive { get; }

        IObservable<IPersistentCheat> WhenActiveChanged { get; }
    }
}
