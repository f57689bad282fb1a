using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Text for the dialog boxes kept as a row of elements (Hybrid), each appended piece being one
/// element, so that a writer can lay it out element by element. ProcessedText is the whole text;
/// Lines splits the elements at the line breaks inside them.
/// </summary>
public class HybridContent
{
    /// <summary>
    /// One element of the content: a piece of text. It never changes, so contents can share it.
    /// </summary>
    public class Hybrid
    {
        public Hybrid(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; private set; }
    }

    private static readonly string[] lineBreaks = new string[] { "\r\n", "\n" };

    private List<Hybrid> contents = new List<Hybrid>();

    public int Count
    {
        get { return contents.Count; }
    }

    public Hybrid[] Contents
    {
        get { return contents.ToArray(); }
    }

    /// <summary>
    /// The text of all the elements, in order.
    /// </summary>
    public string ProcessedText
    {
        get
        {
            StringBuilder text = new StringBuilder();
            foreach (Hybrid element in contents)
            {
                text.Append(element.Text);
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// One content per line; an element holding line breaks is split into pieces on the lines it
    /// spans. Always at least one line, e.g. "a\nb" and "c" give [a] and [b, c].
    /// </summary>
    public HybridContent[] Lines
    {
        get
        {
            List<HybridContent> lines = new List<HybridContent>();
            HybridContent line = new HybridContent();
            foreach (Hybrid element in contents)
            {
                string[] pieces = element.Text.Split(lineBreaks, StringSplitOptions.None);
                for (int i = 0; i < pieces.Length; i++)
                {
                    if (i > 0)
                    {
                        lines.Add(line);
                        line = new HybridContent();
                    }
                    if (pieces.Length == 1)
                    {
                        line.Append(element);
                    }
                    else if (pieces[i].Length > 0)
                    {
                        line.Append(pieces[i]);
                    }
                }
            }
            lines.Add(line);
            return lines.ToArray();
        }
    }

    public void Append(string text)
    {
        contents.Add(new Hybrid(text));
    }

    public void Append(Hybrid element)
    {
        contents.Add(element);
    }

    public HybridContent Clone()
    {
        HybridContent clone = new HybridContent();
        clone.contents.AddRange(contents);
        return clone;
    }
}
