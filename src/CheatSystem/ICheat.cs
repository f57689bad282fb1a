/*
 * Cheat contract: a group and a title, an Execute action and a stream that reports activation.
 */
using SimpleRx;

namespace CheatSystem
{
    public interface ICheat
    {
        string Group { get; }

        string Title { get; }

        IObservable<ICheat> WhenActivated { get; }

        void Execute();
    }
}
