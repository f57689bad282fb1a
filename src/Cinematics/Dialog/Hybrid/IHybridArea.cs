/*
 * Display surface that reveals hybrid content in stages: no elements, one more per increment, or
 * all at once. It also wraps content into blocks, appends content, and clears either the first
 * line or everything.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinematics.Dialog;

namespace Cinematics.Dialog.Hybrid
{
    public interface IHybridArea
    {
        void DisplayNoElements();

        void IncrementDisplayed();

        void DisplayAllElements();
        bool AllContentsDisplayed { get; }

        HybridContent Content { set; }
        void SetFonts(Font ttFont, UIFont bmFont);

        void ClearFirstLine();
        void Append(HybridContent content);
        void Clear();
        List<HybridBlock> Wrap(HybridContent unwrappedContent);
    }
}
