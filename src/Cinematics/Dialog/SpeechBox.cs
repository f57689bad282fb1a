using System;
using SimpleRx;
using SimpleRx.Subjects;
using UnityEngine;

namespace Cinematics.Dialog
{
    /// <summary>
    /// The box that shows a speech: the speaker's name and portrait, and the text, which its text
    /// writer types block by block. At the end of each block it goes on at the continue input,
    /// when the speech allows manual input, or at once while AutoSkip is on. The speed-up input
    /// makes the writer type faster until the normal-speed input. WhenSpeechComplete fires once
    /// the last block is passed.
    /// </summary>
    public class SpeechBox : MonoBehaviour
    {
        [SerializeField]
        private ITextWriterProxy textWriter;
        /// <summary>
        /// The widgets shown while a speaker talks; the speech box itself stays active.
        /// </summary>
        [SerializeField]
        private GameObject box;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UISprite portrait;
        [SerializeField]
        private GameObject skipPrompt;
        [SerializeField]
        private float speedUpFactor = 4f;

        private Func<bool> speedUp;
        private Func<bool> normalSpeed;
        private Func<bool> continueInput;

        private Speech? speech;
        private bool allowManualInput;
        private bool waitingForContinue;
        private bool spedUp;
        private IDisposable blockUnsubscriber;
        private IDisposable completeUnsubscriber;
        private ISubject<Speech> whenSpeechCompleteSubject = new Subject<Speech>();

        private ITextWriter TextWriter
        {
            get { return textWriter.Result; }
        }

        /// <summary>
        /// While on, each block is followed by the next without waiting for input.
        /// </summary>
        public bool AutoSkip { get; set; }

        public SimpleRx.IObservable<Speech> WhenSpeechComplete
        {
            get { return whenSpeechCompleteSubject; }
        }

        /// <summary>
        /// The three checks are asked every frame: speed up while typing, return to normal
        /// speed, and go on to the next block.
        /// </summary>
        public void Configure(Func<bool> speedUp, Func<bool> normalSpeed, Func<bool> continueInput)
        {
            this.speedUp = speedUp;
            this.normalSpeed = normalSpeed;
            this.continueInput = continueInput;
        }

        /// <summary>
        /// A speech that resets introduces its speaker, so only then are the name and portrait
        /// changed; the text always replaces what the box showed.
        /// </summary>
        public void ShowSpeech(Speech speech, bool allowManualInput, bool autoSkip, bool skipShown)
        {
            if (blockUnsubscriber == null)
            {
                blockUnsubscriber = TextWriter.WhenBlockComplete.Subscribe(OnBlockComplete);
                completeUnsubscriber = TextWriter.WhenComplete.Subscribe(OnTextComplete);
            }

            this.speech = speech;
            this.allowManualInput = allowManualInput;
            AutoSkip = autoSkip;
            waitingForContinue = false;
            spedUp = false;
            if (skipShown)
            {
                ShowSkip();
            }
            else
            {
                HideSkip();
            }

            box.SetActive(true);
            if (speech.reset)
            {
                nameLabel.text = speech.name;
                if (portrait != null)
                {
                    portrait.spriteName = speech.portraitName;
                }
            }
            TextWriter.Write(speech.text);
        }

        /// <summary>
        /// Drops the speech being shown without reporting it complete, and closes the box.
        /// </summary>
        public void EndSpeech()
        {
            if (speech.HasValue)
            {
                speech = null;
                waitingForContinue = false;
                TextWriter.JumpToEnd();
                box.SetActive(false);
            }
        }

        public void ShowSkip()
        {
            if (skipPrompt != null)
            {
                skipPrompt.SetActive(true);
            }
        }

        public void HideSkip()
        {
            if (skipPrompt != null)
            {
                skipPrompt.SetActive(false);
            }
        }

        private void Update()
        {
            if (!speech.HasValue)
            {
                return;
            }

            if (!spedUp && speedUp != null && speedUp())
            {
                spedUp = true;
                TextWriter.MultiplySpeed(speedUpFactor);
            }
            else if (spedUp && normalSpeed != null && normalSpeed())
            {
                spedUp = false;
                TextWriter.MultiplySpeed(1f / speedUpFactor);
            }

            if (waitingForContinue && (AutoSkip || allowManualInput && continueInput != null && continueInput()))
            {
                waitingForContinue = false;
                TextWriter.Continue();
            }
        }

        private void OnBlockComplete(ITextWriter writer)
        {
            if (speech.HasValue)
            {
                waitingForContinue = true;
            }
        }

        private void OnTextComplete(ITextWriter writer)
        {
            if (!speech.HasValue)
            {
                return;
            }
            Speech finished = speech.Value;
            speech = null;
            // The speaker's turn ends here, so the box closes until the next speech.
            if (finished.isTalking)
            {
                box.SetActive(false);
            }
            whenSpeechCompleteSubject.OnNext(finished);
        }

        private void OnDestroy()
        {
            if (blockUnsubscriber != null)
            {
                blockUnsubscriber.Dispose();
                completeUnsubscriber.Dispose();
            }
        }
    }
}
