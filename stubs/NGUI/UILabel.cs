// Stand-in for the NGUI interface kit: a text label keeps its text, fonts and effect, wraps text to its size
// and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] string mText = "";
    [SerializeField] UIFont mFont;
    [SerializeField] Font mTrueTypeFont;
    [SerializeField] int mFontSize = 16;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Vector2 mEffectDistance = Vector2.one;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

    public bool applyGradient;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    /// <summary>
    /// Setting a bitmap font clears the dynamic one, and the other way round.
    /// </summary>
    public UIFont bitmapFont
    {
        get { return mFont; }
        set
        {
            mFont = value;
            if (value != null) mTrueTypeFont = null;
        }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set
        {
            mTrueTypeFont = value;
            if (value != null) mFont = null;
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    public Vector2 effectDistance
    {
        get { return mEffectDistance; }
        set { mEffectDistance = value; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; }
    }

    /// <summary>
    /// Wraps the text to the label's width, breaking at spaces (a word wider than the label at its
    /// width), and tells whether its lines fit in the height; final holds the lines that fit. No font
    /// is rendered: a character is half the font size wide and a line the font size high.
    /// </summary>
    public bool Wrap(string text, out string final, int height)
    {
        int size = Mathf.Max(1, fontSize);
        int perLine = Mathf.Max(1, width * 2 / size);
        List<string> lines = new List<string>();
        foreach (string paragraph in text.Split('\n'))
        {
            string rest = paragraph;
            while (rest.Length > perLine)
            {
                int cut = rest.LastIndexOf(' ', perLine);
                if (cut <= 0) cut = perLine;
                lines.Add(rest.Substring(0, cut));
                rest = rest.Substring(cut).TrimStart(' ');
            }
            lines.Add(rest);
        }
        int fitting = Mathf.Min(lines.Count, height / size);
        final = string.Join("\n", lines.GetRange(0, fitting));
        return fitting == lines.Count;
    }
}
