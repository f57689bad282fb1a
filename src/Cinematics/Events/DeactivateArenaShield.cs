/*
 * Removes an arena barrier. The collider object is destroyed at once, then the visuals fade as
 * each renderer's _TintColor alpha follows alphaCurve over Duration seconds, and finally the
 * visuals are destroyed. The renderers and their original colors are captured when the coroutine
 * starts. DoSkip and OnDestroy reuse them to apply the curve's final alpha.
 */
using System.Collections;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events {
	/// <summary>Deactivate an arena shield</summary>
	[AddComponentMenu("Heart&Slash/Sequence/Step: DeActivate arena shield")]
	public class DeactivateArenaShield : FixedTimeEventBehaviour {
		public GameObject borderCollider;
		public GameObject borderVisuals;
		/// <summary>
		/// Elapsed fade time in seconds, advanced by frame time.
		/// </summary>
		private float timer = 0;
		public AnimationCurve alphaCurve;
		private Renderer[] renderers;
		private Color[] originalColors;

		/// <summary>
		/// A skipping Take does not start this event.
		/// </summary>
		public override bool RunIfSkipping { get { return false; } }

		protected override void Execute() {
			StartCoroutine(Execution());
		}

		public IEnumerator Execution() {
			Destroy(borderCollider);
			renderers = borderVisuals.GetComponentsInChildren<Renderer>();
			originalColors = new Color[renderers.Length];
			for (int i = 0; i < renderers.Length; i++) {
				originalColors[i] = renderers[i].material.GetColor("_TintColor");
				// RGB is kept and alpha starts at 0, then the curve sets the alpha every frame.
				renderers[i].material.SetColor("_TintColor", new Color(originalColors[i].r, originalColors[i].g, originalColors[i].b, 0));
			}
			while (timer < Duration) {
				for (int i = 0; i < renderers.Length; i++) {
					// Evaluates the curve at normalized time; for example, 0.5 s into a 2 s fade
					// evaluates it at 0.25.
					renderers[i].material.SetColor("_TintColor", new Color(originalColors[i].r, originalColors[i].g, originalColors[i].b, alphaCurve.Evaluate(timer / Duration)));
				}
				timer += Time.deltaTime;
				yield return null;
			}
			Destroy(borderVisuals);
			Complete(TerminationState.Success);
		}

		protected override void DoSkip() {
			StopAllCoroutines();
			for (int i = 0; i < renderers.Length; i++) {
				// Jumps to the curve's value at normalized time 1 before destroying the visuals.
				renderers[i].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(originalColors[i].r, originalColors[i].g, originalColors[i].b, alphaCurve.Evaluate(1f)));
			}
			Destroy(borderVisuals);
			Complete(TerminationState.Success);
		}

		private void OnDestroy() {
			// If the object is destroyed mid-fade, the fade is stopped, the visuals get the final
			// alpha, and they are destroyed as well.
			if (Running) {
				StopAllCoroutines();
				for (int i = 0; i < renderers.Length; i++) {
					renderers[i].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(originalColors[i].r, originalColors[i].g, originalColors[i].b, alphaCurve.Evaluate(1f)));
				}
				if (borderVisuals) {
					Destroy(borderVisuals);
				}
			}
		}
	}
}
