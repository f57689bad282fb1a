/*
 * Marks the cinematic HUD as skippable, then polls each frame for Duration: if the player is not
 * in control and the HUD reports a skip, it calls Skip on the configured target. Success is
 * reported when the time ends, or at once when this step itself is skipped.
 */
using Sequences;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Takes/Event: Allow Skipping")]
    public class AllowSkipping : FixedTimeEventBehaviour
    {

        [SerializeField]
        private ISkippableProxy skippable;
        private ISkippable Skippable
        {
            get
            {
                // Null when no proxy is assigned or its result is not an ISkippable, and in that
                // case skips are ignored.
                return skippable == null ? null : skippable.Result as ISkippable;
            }
        }

        public override bool RunIfSkipping
        {
            get
            {
                return false;
            }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            // Set once here. This step never sets it back.
            GUI_HUD.Instance.cinematicHUD.cinematicSkippable = true;
            float timer = 0;
            while (timer < Duration)
            {
                // Checked every frame, so Skip can be called again on later frames while the HUD
                // flag stays set.
                if (!Game_Controller.isInControl && GUI_HUD.Instance.cinematicHUD.cinematicSkipped && Skippable != null)
                {
                    Skippable.Skip();
                }

                timer += Time.deltaTime;
                yield return null;
            }
            Complete(TerminationState.Success);
        }

        protected override void DoSkip()
        {
            StopAllCoroutines();
            Complete(TerminationState.Success);
        }
    }
}
