using System.Collections.Generic;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Dialog
{
    /// <summary>
    /// The speech box's text area: a label that shows what its text writer types, and that wraps a
    /// text into pages of the lines that fit in it.
    /// </summary>
    public class LabelTextArea : MonoBehaviour, ITextArea
    {
        [SerializeField]
        private UILabel label;

        public string Text
        {
            set
            {
                label.text = value;
            }
        }

        public void Clear()
        {
            label.text = string.Empty;
        }

        /// <summary>
        /// The lines wrapped to the label's width, in pages of as many lines as the label holds; a
        /// page has at least one line, so an empty text gives one empty page.
        /// </summary>
        public List<string[]> WrapText(string text)
        {
            string wrapped, fitted;
            label.Wrap(text, out wrapped, int.MaxValue);
            label.Wrap(wrapped, out fitted, label.height);
            string[] lines = wrapped.Split('\n');
            int linesPerPage = fitted.Split('\n').Length;
            List<string[]> pages = new List<string[]>();
            for (int i = 0; i < lines.Length; i += linesPerPage)
            {
                pages.Add(lines.Slice(i, Mathf.Min(i + linesPerPage, lines.Length)));
            }
            return pages;
        }
    }
}
