/*
 * Text surface that takes text, clears it, and wraps text into a list of string arrays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cinematics.Dialog
{
    public interface ITextArea
    {
        string Text { set; }
        void Clear();
        List<string[]> WrapText(string text);
    }
}
