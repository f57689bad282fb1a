/*
 * Implements ITextArea by logging to the Unity console. Text and Clear only log, while WrapText
 * word-wraps text to width characters per line and groups the lines into pages of height lines.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Cinematics.Dialog.Test
{

    /// <summary>
    /// Test class that implements the text area interfaces, and prints any results through Debug.Log.
    /// </summary>
    public class TestTextArea : MonoBehaviour, ITextArea
    {

        [SerializeField]
        private int width = 15;

        [SerializeField]
        private int height = 5;

        public string Text
        {
			set
			{
				Debug.Log(value);
			}
		}

		public void Clear()
		{
			Debug.Log(string.Empty);
		}

		/// <summary>
		/// Works in two passes. It first rebuilds the text with Environment.NewLine breaks, keeping
		/// the input's own line breaks, then splits on those breaks and pages the result.
		/// </summary>
		public List<string[]> WrapText(string text)
		{
			Debug.Log("Wrapping text '" + text + "'");
			StringBuilder stringWithLineEndings = new StringBuilder();

			string[] lines = text.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.None);

            for (int i = 0; i < lines.Length; i++)
            {
                // Runs of spaces collapse, because empty entries are dropped.
                string[] words = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                
				int wordsLength = 0;
                for (int j = 0; j < words.Length; j++)
                {
                    string word = words[j];

                    // A word that would push the line past width starts a new line. With width 15,
                    // "Simple string to be displayed." wraps as "Simple string", "to be",
                    // "displayed.".
                    if (wordsLength > 0 && wordsLength + word.Length + 1 > width)
                    {
                        stringWithLineEndings.Append(Environment.NewLine);
                        wordsLength = 0;
                    }

                    // A word longer than width is not split; it takes a line of its own that runs
                    // past the limit.
                    if (wordsLength == 0 && word.Length > width)
                    {
                        stringWithLineEndings.Append(word);
                        wordsLength += word.Length;
                    }
                    else if (wordsLength == 0)
                    {
                        stringWithLineEndings.Append(word);
                        wordsLength += word.Length;
                    }
                    else
                    {
                        stringWithLineEndings.Append(' ' + word);
                        wordsLength += word.Length + 1;
                    }
                }

                if (i < lines.Length - 1)
                {
                    stringWithLineEndings.Append(Environment.NewLine);
                }
            }

			string[] textLines = stringWithLineEndings.ToString().Split(new string[]{ Environment.NewLine }, StringSplitOptions.None);
			
			List<string[]> linesPerPage = new List<string[]>();
            List<string> linesInPage = new List<string>();
			for (int i = 0; i < textLines.Length; i++)
			{
				// A full page is closed before the next line is added, and the last line closes
				// the final page. With height 5, seven lines give pages of 5 and 2. Empty text
				// still yields one page holding one empty line.
				if (linesInPage.Count == height)
				{
					linesPerPage.Add(linesInPage.ToArray());
					linesInPage.Clear();
				}

				linesInPage.Add(textLines[i]);

				if (i == textLines.Length - 1)
				{
					linesPerPage.Add(linesInPage.ToArray());
					linesInPage.Clear();
				}
			}

			return linesPerPage;
        }
    }
}
