/*
 * Animates the game camera's field of view from its value at Execute toward targetFoV over
 * Duration, using FoVCurve as the blend weight. Skipping snaps straight to targetFoV.
 */
using Sequences;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Takes/Event: Animate FoV")]
    public class AnimateFoV : FixedTimeEventBehaviour
    {
        private float originalFoV;

        public AnimationCurve FoVCurve;

        public float targetFoV = 75;
        private float timer;

        public override bool RunIfSkipping
        {
            get
            {
                return true;
            }
        }

        protected override void Execute()
        {
            // Captured at Execute, so the blend starts from whatever value the camera had then.
            originalFoV = CameraController.GameCamera.fieldOfView;
            StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            while (timer < Duration)
            {
                timer += Time.deltaTime;
                // Lerp clamps the weight to 0–1. For example, an original of 60, a target of 75
                // and a curve value of 0.5 give 67.5. Because timer grows before sampling, the
                // last frame can pass a weight above 1.
                CameraController.GameCamera.fieldOfView = Mathf.Lerp(originalFoV, targetFoV, FoVCurve.Evaluate(timer / Duration));
                yield return null;
            }
            Complete(TerminationState.Success);
        }

        protected override void DoSkip()
        {
            // Sets targetFoV directly, whatever value the curve ends at.
            CameraController.GameCamera.fieldOfView = targetFoV;
            StopAllCoroutines();
            Complete(TerminationState.Success);
        }

        protected override void DoValidation()
        {
            base.DoValidation();
        }
    }
}
