using System;

namespace Cinematics.Dialog
{
    /// <summary>
    /// The lines of text that fill the text area at once. The lines are copied on the way in and
    /// out, so callers can't alter them.
    /// </summary>
    public class SpeechBlock
    {
        private string[] lines;

        public SpeechBlock(params string[] lines)
        {
            // Height is always at least 1.
            if (lines.Length == 0)
            {
                throw new ArgumentException("Cannot be an empty array", "lines");
            }
            this.lines = (string[])lines.Clone();
        }

        public string[] Lines
        {
            get { return (string[])lines.Clone(); }
        }

        public int Height
        {
            get { return lines.Length; }
        }

        public string this[int i]
        {
            get { return lines[i]; }
        }

        /// <summary>
        /// Scrolls by one line and keeps Height. [a, b, c] becomes [b, c, new].
        /// </summary>
        public SpeechBlock InsertLine(string newLine)
        {
            string[] cpy = new string[lines.Length];
            Array.Copy(lines, 1, cpy, 0, lines.Length - 1);
            cpy[cpy.Length - 1] = newLine;
            return new SpeechBlock(cpy);
        }

        /// <summary>
        /// count lines from the line at from, joined by separator; a count of 0 gives an empty
        /// string.
        /// </summary>
        public string ToString(int from, int count, string separator)
        {
            return string.Join(separator, lines, from, count);
        }

        public override string ToString()
        {
            return ToString(0, lines.Length, Environment.NewLine);
        }
    }
}
