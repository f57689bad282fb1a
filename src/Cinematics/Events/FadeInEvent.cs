/*
 * Fade-in timed event that snaps the HUD to faded out, holds for the warm-up, then fades in over
 * the remaining time before completing; skipping starts the fade immediately.
 */
using Sequences;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Event which emulates a FadeIn event from the editor takes/events editor.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Event: FadeIn")]
    class FadeInEvent : FixedTimeEventBehaviour
    {

        /// <summary>
        /// The time that the fade has been active before this event began.
        /// </summary>
        [SerializeField]
        float fadedTime;

        /// <summary>
        /// Time left to fade after the part already spent faded, floored at 0.1 s; for example,
        /// Duration 2 and fadedTime 0.5 give 1.5, while fadedTime 3 gives -1, which is raised to
        /// 0.1.
        /// </summary>
        float FadeDuration
        {
            get
            {
                float result = Duration - fadedTime;

                if (result < 0.1f)
                    return 0.1f;

                return result;
            }
        }

        /// <summary>
        /// fadedTime capped at Duration, so with fadedTime 3 and Duration 2 the hold lasts 2 s and
        /// the whole run takes 2.1 s.
        /// </summary>
        float WarmUpDuration
        {
            get
            {
                return fadedTime > Duration ? Duration : fadedTime;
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
            Camera_GUI.GUI.HUD.HUDFade._instance.SetFadedOut();
            yield return new WaitForSeconds(WarmUpDuration);
            Camera_GUI.GUI.HUD.HUDFade._instance.SetFadeIn(FadeDuration);
            yield return new WaitForSeconds(FadeDuration);

            Complete(Sequences.TerminationState.Success);
        }

        protected override void DoSkip()
        {
            Camera_GUI.GUI.HUD.HUDFade._instance.SetFadeIn(FadeDuration);
            StopAllCoroutines();
            Complete(Sequences.TerminationState.Success);
        }
    }
}
