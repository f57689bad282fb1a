using SimpleRx;

namespace Cinematics.Dialog
{
    public interface ITextWriter
    {
        IObservable<ITextWriter> WhenBlockComplete { get; } // Action at the end of each write block
        IObservable<ITextWriter> WhenComplete { get; } // Action at the end of whole text

        void Write(string text);

        /// <summary>
        /// Scales the current speed by a factor instead of setting an absolute speed.
        /// </summary>
        void MultiplySpeed(float factor);

        void Continue();

        void JumpToEnd();
    }
}
