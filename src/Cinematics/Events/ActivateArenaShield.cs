/*
 * Fades in an arena border as a timed sequence step. It optionally moves the collider and visuals
 * to this object, activates both, and zeroes the _TintColor alpha on every renderer under the
 * visuals. Each frame it then sets that alpha from alphaCurve until Duration passes, and reports
 * success. Skipping jumps the alpha to the curve's value at 1.
 */
using UnityEngine;
using System.Collections;
using Sequences;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Sequence/Step: Activate arena shield")]
    public class ActivateArenaShield : FixedTimeEventBehaviour
    {

        public GameObject borderCollider;
        public GameObject borderVisuals;

        float timer;

        public AnimationCurve alphaCurve;
        Renderer[] renderers;
        Color[] originalColors;

        public float scale = 1.0f;

        public bool relocate = true;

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

        public IEnumerator Execution()
        {
            if (relocate)
            {
                // Detaching first makes the position and scale assignments world values.
                borderCollider.transform.parent = null;
                borderCollider.transform.position = transform.position;
                // The collider gets 97.5% of the visuals' scale, so with scale 2 it is 1.95
                // against 2 and sits just inside the visible border.
                borderCollider.transform.localScale = Vector3.one * scale * 0.975f;

                borderVisuals.transform.parent = null;
                borderVisuals.transform.position = transform.position;
                borderVisuals.transform.localScale = Vector3.one * scale;
            }

            borderCollider.SetActive(true);
            borderVisuals.SetActive(true);
            renderers = borderVisuals.GetComponentsInChildren<Renderer>();

            originalColors = new Color[renderers.Length];

            for (int i = 0; i < renderers.Length; i++)
            {
                originalColors[i] = renderers[i].material.GetColor("_TintColor");
                // Zeroes the alpha before the loop so the border never shows its original alpha.
                renderers[i].material.SetColor("_TintColor", new Color(originalColors[i].r, originalColors[i].g, originalColors[i].b, 0));
            }

            while (timer < Duration)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    originalColors[i] = renderers[i].material.GetColor("_TintColor");
                    // Only alpha changes; the colour channels are read back each frame. The curve
                    // is sampled at timer/Duration, from 0 up to just under 1.
                    renderers[i].material.SetColor("_TintColor", new Color(originalColors[i].r, originalColors[i].g, originalColors[i].b, alphaCurve.Evaluate(timer / Duration)));
                }

                timer += Time.deltaTime;
                yield return null;
            }
            Complete(TerminationState.Success);
        }

        protected override void DoSkip()
        {
            StopAllCoroutines();
            // Uses the renderers collected in Execution, so this relies on Execution having run.
            for (int i = 0; i < renderers.Length; i++)
            {
                originalColors[i] = renderers[i].material.GetColor("_TintColor");
                renderers[i].material.SetColor("_TintColor", new Color(originalColors[i].r, originalColors[i].g, originalColors[i].b, alphaCurve.Evaluate(1)));
            }
            Complete(TerminationState.Success);
        }
    }
}
