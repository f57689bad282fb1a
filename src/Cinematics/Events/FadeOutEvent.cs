/*
 * Fade-out timed event that starts the HUD fading out over the remaining time and completes after
 * the full Duration; skipping jumps straight to faded out.
 */
using Sequences;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events {

    /// <summary>
    /// Event which emulates a FadeOut event from the editor.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Event: FadeOut")]
    class FadeOutEvent : FixedTimeEventBehaviour
    {
        /// <summary>
        /// The time that the fade has been active before this event began.
        /// </summary>
        [SerializeField]
        float fadedTime;

        /// <summary>
        /// Duration minus fadedTime, floored at zero; for example, Duration 2 with fadedTime 0.5
        /// gives a 1.5 s fade, and fadedTime 3 gives an instant one.
        /// </summary>
        float FadeDuration
        {
            get
            {
                float result = Duration - fadedTime;

                if (result < 0.0f)
                    return 0.0f;

                return result;
            }
        }

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        public IEnumerator Execution()
        {
            Camera_GUI.GUI.HUD.HUDFade._instance.SetFadeOut(FadeDuration);
            // Waits the whole Duration rather than FadeDuration, so with the numbers above the
            // screen stays faded out for 0.5 s before completion.
            yield return new WaitForSeconds(Duration);

            Complete(Sequences.TerminationState.Success);
        }

        protected override void DoSkip()
        {
            Camera_GUI.GUI.HUD.HUDFade._instance.SetFadedOut();
            StopAllCoroutines();
            Complete(Sequences.TerminationState.Success);
        }
    }
}
