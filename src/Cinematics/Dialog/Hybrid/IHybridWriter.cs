using UnityEngine;
using SimpleRx;

namespace Cinematics.Dialog.Hybrid
{
    /// <summary>
    /// Mirrors ITextWriter but also accepts HybridContent. String input shows button tags as words,
    /// so pass HybridContent when sprites are wanted.
    /// </summary>
    public interface IHybridWriter
    {
        IObservable<IHybridWriter> WhenBlockComplete { get; } // Action at the end of each write block
        IObservable<IHybridWriter> WhenComplete { get; } // Action at the end of whole text

        // Fonts used for characters input (not for ButtonTags)
        void SetFonts(Font ttFont, UIFont bmFont);

        // Input for strings (in-game ButtonTags will be displayed as words instead of sprites).
        void Write(string text);

        // Input for content with sprites
        void Write(HybridContent content);

        void MultiplySpeed(float factor);

        void Continue();

        void JumpToEnd();
    }
}
