using System;
using Cinematics.Events;
using Sequences;
using SimpleRx;
using UnityEngine;

namespace Cinematics.Dialog
{
    /// <summary>
    /// Shows one speech in the scene's speech box and completes when the box is done with it.
    /// Configure sets the speech before each Run; skipping closes the box and completes at once.
    /// </summary>
    public class SpeechEvent : TimedEventBehaviour
    {
        private SpeechBox speechBox;
        private Speech speech;
        private bool allowManualInput;
        private bool autoSkip;
        private bool skipShown;
        private IDisposable unsubscriber;

        private SpeechBox SpeechBox
        {
            get
            {
                if (speechBox == null)
                {
                    speechBox = FindObjectOfType<SpeechBox>();
                }
                return speechBox;
            }
        }

        /// <summary>
        /// A speech's text is not shown while skipping.
        /// </summary>
        public override bool RunIfSkipping
        {
            get { return false; }
        }

        /// <summary>
        /// Turned on while the speech shows, it lets the speech go on without waiting for input.
        /// </summary>
        public bool AutoSkip
        {
            set
            {
                autoSkip = value;
                if (Running)
                {
                    SpeechBox.AutoSkip = value;
                }
            }
        }

        public void Configure(Speech speech, bool allowManualInput, bool autoSkip, bool skipShown)
        {
            this.speech = speech;
            this.allowManualInput = allowManualInput;
            this.autoSkip = autoSkip;
            this.skipShown = skipShown;
        }

        public void ShowSkip()
        {
            skipShown = true;
            if (SpeechBox != null)
            {
                SpeechBox.ShowSkip();
            }
        }

        public void HideSkip()
        {
            skipShown = false;
            if (SpeechBox != null)
            {
                SpeechBox.HideSkip();
            }
        }

        protected override void Execute()
        {
            unsubscriber = SpeechBox.WhenSpeechComplete.Subscribe(OnSpeechComplete);
            SpeechBox.ShowSpeech(speech, allowManualInput, autoSkip, skipShown);
        }

        protected override void DoSkip()
        {
            Unsubscribe();
            SpeechBox.EndSpeech();
            Complete(TerminationState.Success);
        }

        private void OnSpeechComplete(Speech finished)
        {
            Unsubscribe();
            Complete(TerminationState.Success);
        }

        private void Unsubscribe()
        {
            if (unsubscriber != null)
            {
                unsubscriber.Dispose();
                unsubscriber = null;
            }
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }
    }
}
