/*
 * Plays the from-to section of a legacy Animation clip on a target object. The clip is sampled at
 * from, cross-faded in, and stopped after Duration seconds. On skip it jumps to the pose at to. In
 * the editor, DoValidation keeps from, to and Duration consistent, so changing Duration moves from
 * or to, and Duration always ends as to - from.
 */
using System.Collections;
using Cinematics.Events.Containers;
using SimpleRx;
using Sequences;
using UnityEngine;

namespace Cinematics.Events {
	/// <summary>Play an animation from any point to any other point on the timeline.</summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Run a fragment of an animation")]
	public class RunAnimationFragment : FixedTimeEventBehaviour {
		[SerializeField] private GameObject toAnimate;
		[SerializeField] private AnimationClip clip;
		[SerializeField] private PlayMode crossFadeMode = PlayMode.StopAll;
		[SerializeField] private float crossFade = 0;
		[SerializeField] private float from = 0;
		[SerializeField] private float to = 0;
		/// <summary>
		/// Duration as of the last validation, used to tell a change to Duration apart from a
		/// change to the range.
		/// </summary>
		private float prevDuration = 0;

		public override bool RunIfSkipping { get { return true; } }

		protected override void Execute() {
			StartCoroutine(Execution());
		}

		private IEnumerator Execution() {
			Animation targetAnimation = toAnimate.GetComponent<Animation>();
			AnimationState targetState = targetAnimation[clip.name];
			targetState.time = from;
			targetAnimation.Sample();
			// The cross-fade is clamped to the fragment length and is 0 for fragments under a
			// millisecond. For example, crossFade 0.5 with Duration 0.3 fades over 0.3 s.
			float crossFadeTime = Duration < 0.001f ? 0 : Mathf.Min(crossFade, Duration);
			targetAnimation.CrossFade(clip.name, crossFadeTime, crossFadeMode);
			yield return new WaitForSeconds(Duration);

			targetAnimation.Stop(clip.name);
			Debug.Log("Animation '" + toAnimate.name + "." + clip.name + " at " + clip.length);
			Debug.Log("Completing animation '" + toAnimate.name + "." + clip.name + "' normally", toAnimate);
			Complete(TerminationState.Success);
		}

		protected override void DoSkip() {
			StopAllCoroutines();
			Animation targetAnimation = toAnimate.GetComponent<Animation>();
			Debug.Log("Animation '" + toAnimate.name + "." + clip.name + " at " + clip.length + " before skipping");
			// Skipping shows the pose at to by sampling it before stopping the clip.
			targetAnimation[clip.name].time = to;
			targetAnimation.Sample();
			targetAnimation.Stop(clip.name);

			Debug.Log("Animation '" + toAnimate.name + "." + clip.name + " at " + clip.length + " after skipping");

			Complete(TerminationState.Success);
		}

		private void Awake() {
			prevDuration = Duration;
		}

		protected override void DoValidation() {
			base.DoValidation();

			// Reacts only when Duration itself changed. Edits to from or to alone go to the
			// clamping below, which derives Duration again.
			if (Mathf.Abs(Duration - prevDuration) > 0.001f) {
				prevDuration = Duration;

				float prevClipDuration = to - from;

				// With no clip, the range simply extends from its start.
				if (clip == null) {
					to = from + Duration;
				} else if (Mathf.Abs(Duration - prevClipDuration) > 0.001f) {
					// When shrinking, a range starting at 0 keeps its start, one ending at the
					// clip end keeps its end, and any other keeps its start. For example, with a 4
					// s clip, from 3, to 4 and Duration going from 1 to 0.5, the result is from
					// 3.5, to 4.
					if (Duration < prevClipDuration) {

						if (from < 0.001f) {
							from = 0;
							to = from + Duration;
						} else if (Mathf.Abs(to - clip.length) < 0.001f) {
							to = clip.length;
							from = to - Duration;
						} else {
							to = from + Duration;
						}
						
					} else /* Duration > prevClipDuration */ {

						// When growing, the range extends forward until the clip end, then
						// backward. For example, with a 4 s clip, from 2, to 3 and Duration going
						// from 1 to 3, from + 3 = 5 is past 4, so to becomes 4 and from becomes 1.
						if (from < 0.001f) {
							from = 0;
							to = Mathf.Min(from + Duration, clip.length);
						} else if (to > clip.length - 0.001f) {
							to = clip.length;
							from = Mathf.Max(to - Duration, 0);
						} else if (from + Duration < clip.length) {
							to = from + Duration;
						} else {
							to = clip.length;
							from = Mathf.Max(to - Duration, 0);
						}

					}
				}
			}
			
			// Clips that neither loop nor ping-pong get from clamped into [0, clip length] and to
			// capped at that length. Looping and ping-pong clips may use times beyond one length.
			if (clip != null && clip.wrapMode != WrapMode.Loop && clip.wrapMode != WrapMode.PingPong) {
				if (from < 0) {
					from = 0;
				} else if (from > clip.length) {
					from = clip.length;
				}

				if (to > clip.length) {
					to = clip.length;
				}
			}
			if (to < from) {
				to = from;
			}
			// Duration is derived again from the final range, so the clamping can shorten it. For
			// example, Duration 6 on a 4 s clip starting at 0 ends as 4.
			Duration = to - from;
		}
	}
}
