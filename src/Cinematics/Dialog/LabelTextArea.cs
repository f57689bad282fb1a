using System.Collections.Generic;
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
            List<string[]> pages = new List<string[]>();
            List<string> page = new List<string>();
            foreach (string line in wrapped.Split('\n'))
            {
                page.Add(line);
                if (page.Count > 1 && !label.Wrap(string.Join("\n", page.ToArray()), out fitted, label.height))
                {
                    page.RemoveAt(page.Count - 1);
                    pages.Add(page.ToArray());
                    page = new List<string> { line };
                }
            }
            pages.Add(page.ToArray());
            return pages;
        }
    }
}
