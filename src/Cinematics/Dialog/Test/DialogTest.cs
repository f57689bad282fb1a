/*
 * A scene test harness for the dialog system. On Start it wires the speech box's input delegates
 * to the J, Return and keypad Enter keys, then logs how MarkupString splits sample strings into
 * clean and marked text and what its Substring returns for given ranges. After that, Update polls
 * the keyboard each frame: a digit key shows the matching entry of the three parallel arrays in
 * the speech box, C runs the speech sequence and V runs the dialog tree. All serialized references
 * must be assigned in the scene before Start, since Start and Update call them directly.
 */
using Cinematics.Dialog;
using QuavoVio.Text;
using System.Text;
using UnityEngine;

namespace Cinematics.Dialog.Test
{
    public class DialogTest : MonoBehaviour
    {
        /// <summary>
        /// Receives the input delegates in Start and every speech triggered by a digit key.
        /// </summary>
        [SerializeField]
        private SpeechBox speechBox;
        /// <summary>
        /// Run when C goes down, but only in frames where no usable digit key went down.
        /// </summary>
        [SerializeField]
        private SpeechSequence speechSequence;
        /// <summary>
        /// Run when V goes down, but only in frames where neither a usable digit key nor C went
        /// down.
        /// </summary>
        [SerializeField]
        private DialogTree dialogTree;
        /// <summary>
        /// Passed as the first argument of each Speech built in Update. Its length decides which
        /// digit keys act: with ten entries, keys 1 through 0 all work, while a shorter array
        /// silences the higher digits.
        /// </summary>
        [SerializeField]
        private string[] portraits = new string[] { "EnemyIndicator", "highlight", "health_HUD", "health_HUD", "health_HUD", "health_HUD", "health_HUD", "health_HUD", "health_HUD", "health_HUD" };
        /// <summary>
        /// Indexed with the same value as portraits, so it needs at least as many entries as
        /// portraits, or pressing a higher digit throws in Update.
        /// </summary>
        [SerializeField]
        private string[] names = new string[] { "Name 1", "Name 2", "Name 3", "Name 4", "Name 5", "Name 6", "Name 7", "Name 8", "Name 9", "Name 10" };
        /// <summary>
        /// Body text for each test speech, indexed like names and with the same length rule. All
        /// ten entries are identical, so the digit keys differ only by portrait and name.
        /// </summary>
        [SerializeField]
        private string[] texts = new string[] { "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history.", "World War II (WWII or WW2), also known as the Second World War, was a global war that lasted from 1939 to 1945, though related conflicts began earlier. It involved the vast majority of the world's nations, including all of the great powers, eventually forming two opposing military alliances: the Allies and the Axis. It was the most widespread war in history, and directly involved more than 100 million people, from more than 30 different countries. In a state of total war, the major participants threw their entire economic, industrial, and scientific capabilities behind the war effort, erasing the distinction between civilian and military resources. Marked by mass deaths of civilians, including the Holocaust, the Three Alls Policy, the strategic bombing of enemy industrial and/or population centres, and the first use of nuclear weapons in combat, it resulted in an estimated 50 million to 85 million fatalities. These made World War II the deadliest conflict in human history." };

        // Use this for initialization
        void Start()
        {
            // Configure takes three parameterless bool delegates that the box evaluates itself.
            // The first is true while J is held, the second only in the frame J is released, and
            // the third in the frame Return, keypad Enter or J goes down, so a single press of J
            // can satisfy all three in turn.
            speechBox.Configure(
                () => Input.GetKey(KeyCode.J),
                () => Input.GetKeyUp(KeyCode.J),
                () => Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.J)
                );

            // An empty source with no ranges logs only source, clean and marked text, and
            // Substring is never called.
            TestMarkedText(string.Empty);
            // Range values are read in pairs, so this logs Sub(0), then Sub(0-8) and Sub(8-4).
            TestMarkedText("clean string", 0, 8, 8, 4);
            // Ten values give five pairs, (0,4), (0,8), (8,4), (8,5) and (6,4), each applied to a
            // string whose second word sits inside [0]...[/0] tags.
            TestMarkedText("marked [0]string[/0]", 0, 4, 0, 8, 8, 4, 8, 5, 6, 4);
            // Two tagged words separated by an untagged space, with pairs (0,4), (0,8), (8,4) and
            // (8,5).
            TestMarkedText("[0]marked[/0] [1]string[/1]", 0, 4, 0, 8, 8, 4, 8, 5);
            // The second tag closes mid-word, leaving "ing" outside the markup. The pairs are
            // (0,4), (1,8), (8,4) and (8,5).
            TestMarkedText("[0]marked[/0] [1]str[/1]ing", 0, 4, 1, 8, 8, 4, 8, 5);
            // Here the first tag opens mid-word, leaving "mar" untagged before it. The pairs match
            // the previous two-tag case apart from the starting 0.
            TestMarkedText("mar[0]ked[/0] [1]str[/1]ing", 0, 4, 0, 8, 8, 4, 8, 5);
        }

        /// <summary>
        /// Builds one log line per source. The line holds the source, the clean and marked text,
        /// then Sub(0), then one Substring(first, second) result for each pair of range values.
        /// With an odd count, the last value is dropped, because the loop requires i + 1 &lt;
        /// Length.
        /// </summary>
        private void TestMarkedText(string source, params int[] ranges)
        {
            MarkupString marked = MarkupString.Create(source);
            StringBuilder log = new StringBuilder();
            log.Append("source: '" + source + "'  Clean: '" + marked.CleanText + "'  Marked: '" + marked.MarkedText + "'");
            // With no ranges even Sub(0) is skipped, so a case can check construction alone.
            if (ranges.Length > 0)
            {
                log.Append("  Sub(0): '" + marked.Substring(0) + "'");
                // Steps by two. For example, five values run for i = 0 and i = 2, then stop at i =
                // 4 because 5 < 5 is false.
                for (int i = 0; i + 1 < ranges.Length; i += 2)
                {
                    log.Append("  Sub(" + ranges[i] + "-" + ranges[i + 1] + "): '" + marked.Substring(ranges[i], ranges[i + 1]) + "'");
                }
            }
            // One Debug.Log per source keeps each case in a single console entry.
            Debug.Log(log.ToString());
        }

        // Update is called once per frame
        void Update()
        {
            // Null when no digit key went down this frame.
            int? i = AlphaPressed();
            // The length check ignores digits beyond the portraits array. Because this is the head
            // of the else-if chain, a digit press wins over C and V in the same frame.
            if (i.HasValue && portraits.Length > i.Value)
            {
                int test = i.Value;
                // Builds the speech from the three arrays at the same index and passes the flags
                // exactly as set here.
                speechBox.ShowSpeech(new Speech(portraits[test], names[test], texts[test], true, true), true, false, false);
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                speechSequence.Run();
            }
            else if (Input.GetKeyDown(KeyCode.V))
            {
                dialogTree.Run();
            }
        }

        /// <summary>
        /// Maps the top-row digit keys to zero-based indices in keyboard order: 1→0 through 9→8,
        /// and 0→9. Keys are checked from 1 up to 9 and then 0, so when several go down in one
        /// frame the first in that order wins; 3 and 7 together give 2.
        /// </summary>
        private int? AlphaPressed()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                return 0;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                return 1;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                return 2;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                return 3;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                return 4;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                return 5;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                return 6;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                return 7;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                return 8;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                return 9;
            }
            // Also null while a digit key is only held, since GetKeyDown is true only in the frame
            // the key goes down.
            return null;
        }
    }
}
