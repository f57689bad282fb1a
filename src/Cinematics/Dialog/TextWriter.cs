/*
 * Writes text into a text area with a typewriter effect, one block of wrapped lines at a time.
 * Write clears the area, substitutes controller text, translates and parses markup, and has the
 * area wrap the clean text. It then maps each wrapped line back onto the marked text so tags
 * survive, and starts a coroutine that reveals the first block. Callers wait for WhenBlockComplete
 * and then call Continue, which reveals the next block or signals WhenComplete after the last one.
 * runTime, timeToFinish and timeMultiplier are shared between the coroutines, JumpToEnd and
 * MultiplySpeed, which steer the reveal.
 */
using Audio;
using QuavoVio.Text;
using LocaleLib;
using SimpleRx;
using SimpleRx.Subjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Cinematics.Dialog
{
    public class TextWriter : MonoBehaviour, ITextWriter
    {
        /// <summary>
        /// Scales how fast runTime advances each frame. Write resets it to 1.
        /// </summary>
        private float timeMultiplier = 1;
        [SerializeField]
        private float timePerLetter = 0.2f;
        [SerializeField]
        private char[] immeadiateText = new char[] { ' ', '\n', '\r' };
        private int currentBlock = 0;
        private SpeechBlock[] blocks;
        /// <summary>
        /// Scaled seconds since the current block started revealing. Each display coroutine resets
        /// it to 0.
        /// </summary>
        private float runTime = 0;
        /// <summary>
        /// timePerLetter times the number of delay-bearing characters in the block. For example,
        /// 0.2 s and "Hi you" (five counted characters) give 1 s.
        /// </summary>
        private float timeToFinish = 0;
        private ISubject<ITextWriter> whenBlockCompleteSubject = new Subject<ITextWriter>();
        private ISubject<ITextWriter> whenCompleteSubject = new Subject<ITextWriter>();

        [SerializeField]
        private ITextAreaProxy textArea;
        private ITextArea TextArea
        {
            get
            {
                // Null if the proxy's result is not an ITextArea.
                return textArea.Result as ITextArea;
            }
        }

        /// <summary>
        /// The lines currently shown. DisplayNextBlock builds on it, so a first block must have
        /// been displayed before Continue.
        /// </summary>
        private SpeechBlock writingBlock;

        public SimpleRx.IObservable<ITextWriter> WhenBlockComplete
        {
            get { return whenBlockCompleteSubject; }
        }

        public SimpleRx.IObservable<ITextWriter> WhenComplete
        {
            get { return whenCompleteSubject; }
        }

        /// <summary>
        /// Factors compound: 2 followed by 0.5 restores normal speed, and 0 freezes runTime until
        /// Write resets the multiplier.
        /// </summary>
        public void MultiplySpeed(float factor)
        {
            if (factor < 0)
            {
                throw new ArgumentOutOfRangeException("factor", "Must be 0 or positive.");
            }

            timeMultiplier *= factor;
        }

        public void JumpToEnd()
        {
            // Character k waits until runTime reaches k times timePerLetter, so raising runTime to
            // the full duration lets the running coroutine clear its remaining waits without
            // further frames.
            runTime = timeToFinish;
        }

        public void Write(string text)
        {
            // Stops any reveal still running so that two coroutines never write the area at once.
            StopAllCoroutines();
            TextArea.Clear();
            var processedText = GameInput.ReplaceControllers(text).ProcessedText;
            MarkupString rawText = MarkupString.Create(Translator.Translate(processedText));
            List<string[]> wrappedText = TextArea.WrapText(rawText.CleanText);
            blocks = new SpeechBlock[wrappedText.Count];
            int searchFrom = 0;
            for (int i = 0; i < blocks.Length; i++)
            {
                string[] block = wrappedText[i];
                string[] markedLines = new string[block.Length];
                for (int j = 0; j < block.Length; j++)
                {
                    // Looks up each wrapped line in the clean text, starting after the previous
                    // match and using an ordinal comparison. Advancing searchFrom makes repeated
                    // lines map to successive occurrences.
                    int o = rawText.CleanText.IndexOf(block[j], searchFrom, StringComparison.Ordinal);
                    int length = block[j].Length;
                    // If a wrapped line is not found, the slice starts where the previous one
                    // ended and is clamped to the end of the text. For example, clean length 20,
                    // searchFrom 18 and a line length of 5 give length 2.
                    if (o < 0)
                    {
                        o = searchFrom;
                        length = Math.Min(length, rawText.CleanText.Length - o);
                    }
                    // Slicing the marked string by clean-text positions carries the markup into
                    // each line.
                    markedLines[j] = rawText.Substring(o, length);
                    searchFrom = o + length;
                }
                blocks[i] = new SpeechBlock(markedLines);
            }
            // Reset so that speed changes from earlier text do not carry over.
            timeMultiplier = 1;
            currentBlock = 0;
            SpeechBlock firstBlock = blocks[currentBlock];
            var textLength = CountCharsToWrite(firstBlock.ToString());
            timeToFinish = timePerLetter * textLength;
            StartCoroutine(DisplayFirstBlock(firstBlock));
        }

        public void Continue()
        {
            currentBlock++;
            // After the last block, only WhenComplete fires, and the area keeps the last block's
            // text.
            if (currentBlock >= blocks.Length)
            {
                whenCompleteSubject.OnNext(this);
            }
            else
            {
                SpeechBlock nextBlock = blocks[currentBlock];
                var textLength = CountCharsToWrite(nextBlock.ToString());
                timeToFinish = timePerLetter * textLength;
                StartCoroutine(DisplayNextBlock(nextBlock));
            }
        }

        IEnumerator DisplayFirstBlock(SpeechBlock block)
        {
            StringBuilder previousLines = new StringBuilder();
            runTime = 0;
            // The first counted character appears after one timePerLetter.
            float nextCharTime = timePerLetter;
            writingBlock = new SpeechBlock(block.Lines);
            for (int i = 0; i < writingBlock.Height; i++)
            {
                if (i > 0)
                {
                    previousLines.Append(Environment.NewLine);
                }
                MarkupString line = MarkupString.Create(writingBlock[i]);
                for (int j = 0; j < line.CleanText.Length; j++)
                {
                    // Waits frame by frame, advancing scaled time. The loop does not run at all if
                    // runTime is already past the deadline, as it is after JumpToEnd.
                    while (nextCharTime > runTime)
                    {
                        yield return null;
                        runTime += Time.deltaTime * timeMultiplier;
                    }
                    char newChar = line.CleanText[j];
                    // Immediate characters do not push nextCharTime forward, so the next character
                    // shares their deadline.
                    bool sound = immeadiateText.Contains(newChar);
                    if (!sound)
                    {
                        nextCharTime += timePerLetter;
                    }
                    // Redraws and plays a sound only while the schedule is ahead of runTime.
                    // Characters caught up in one frame, and immediate characters whose deadline
                    // has already passed, skip the redraw and the sound.
                    if (nextCharTime > runTime)
                    {
                        MainAudioController.PlaySound(SoundType.Typing);
                        TextArea.Text = previousLines.ToString() + line.Substring(0, j);
                    }
                }
                // Appends the whole marked line so that closing tags are included.
                previousLines.Append(line.MarkedText);
            }
            // Writes the complete block even when the last redraw was skipped.
            TextArea.Text = previousLines.ToString();
            whenBlockCompleteSubject.OnNext(this);
        }

        IEnumerator DisplayNextBlock(SpeechBlock block)
        {
            StringBuilder previousLines = new StringBuilder();
            runTime = 0;
            float nextCharTime = timePerLetter;
            // Index of the previous block's last line. Each new line is typed at this index while
            // the lines before it are reprinted.
            int lastLine = writingBlock.Height - 1;
            for (int i = 0; i < block.Height; i++)
            {
                // InsertLine returns a block that replaces writingBlock for each new line.
                writingBlock = writingBlock.InsertLine(block[i]);
                string recycledText = writingBlock.ToString(0, lastLine, Environment.NewLine);
                // Rebuilt for every line, so only the final line's build reaches the last write.
                previousLines = new StringBuilder(recycledText);
                if (lastLine > 0)
                {
                    previousLines.Append(Environment.NewLine);
                }
                MarkupString line = MarkupString.Create(writingBlock[lastLine]);
                var chars = line.CleanText;
                for (int j = 0; j < chars.Length; j++)
                {
                    while (nextCharTime > runTime)
                    {
                        yield return null;
                        runTime += Time.deltaTime * timeMultiplier;
                    }
                    char newChar = chars[j];
                    bool sound = immeadiateText.Contains(newChar);
                    if (!sound)
                    {
                        nextCharTime += timePerLetter;
                    }
                    if (nextCharTime > runTime)
                    {
                        MainAudioController.PlaySound(SoundType.Typing);
                        TextArea.Text = previousLines.ToString() + line.Substring(0, j);
                    }
                }
                previousLines.Append(line.MarkedText);
            }
            TextArea.Text = previousLines.ToString();
            whenBlockCompleteSubject.OnNext(this);
        }

        /// <summary>
        /// Counts the characters not in immeadiateText. For example, "a b\nc" gives 3.
        /// </summary>
        private int CountCharsToWrite(string sourceText)
        {
            var characters = from c
                             in sourceText
                             where !immeadiateText.Contains(c)
                             select c;
            var array = characters.ToArray();
            return array.Length;
        }
    }
}
