using System.Collections;
using Assets.IUnified;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Animates a transform's position, rotation and scale using AnimationCurves.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Animate transform")]
	public class AnimateTransform: FixedTimeEventBehaviour
	{
		/// <summary>
		/// Gets a curve that stays at zero.
		/// </summary>
		public static AnimationCurve ZeroCurve
		{
			get
			{
				// A new curve is built on every get, so each field initialised from it owns its
				// own instance and editing one does not change the others.
				return new AnimationCurve(new Keyframe(0.0F, 0.0F), new Keyframe(1.0F, 0.0F));
			}
		}

		/// <summary>
		/// Gets a curve that stays at one.
		/// </summary>
		public static AnimationCurve OneCurve
		{
			get
			{
				return new AnimationCurve(new Keyframe(0.0F, 1.0F), new Keyframe(1.0F, 1.0F));
			}
		}

		//	-------------
		//	 Curve Props
		//	-------------

		/// <summary>
		/// Gets the X position curve.
		/// </summary>
		public AnimationCurve PosXCurve
		{
			get
			{
				return posXCurve;
			}
		}

		/// <summary>
		/// Gets the Y position curve.
		/// </summary>
		public AnimationCurve PosYCurve
		{
			get
			{
				return posYCurve;
			}
		}

		/// <summary>
		/// Gets the Z position curve.
		/// </summary>
		public AnimationCurve PosZCurve
		{
			get
			{
				return posZCurve;
			}
		}

		/// <summary>
		/// Gets the X rotation curve.
		/// </summary>
		public AnimationCurve RotXCurve
		{
			get
			{
				return rotXCurve;
			}
		}

		/// <summary>
		/// Gets the Y rotation curve.
		/// </summary>
		public AnimationCurve RotYCurve
		{
			get
			{
				return rotYCurve;
			}
		}

		/// <summary>
		/// Gets the Z rotation curve.
		/// </summary>
		public AnimationCurve RotZCurve
		{
			get
			{
				return rotZCurve;
			}
		}

		/// <summary>
		/// Gets the X scale curve.
		/// </summary>
		public AnimationCurve ScaleXCurve
		{
			get
			{
				return scaleXCurve;
			}
		}

		/// <summary>
		/// Gets the Y scale curve.
		/// </summary>
		public AnimationCurve ScaleYCurve
		{
			get
			{
				return scaleYCurve;
			}
		}

		/// <summary>
		/// Gets the Z scale curve.
		/// </summary>
		public AnimationCurve ScaleZCurve
		{
			get
			{
				return scaleZCurve;
			}
		}

		//	----------
		//	 Overrides
		//	----------

		public override bool RunIfSkipping
		{
			get
			{
				return true;
			}
		}

		protected override void Execute()
		{
			// Start values are captured when the event fires. The curves are offsets from this
			// pose, and ResetAnimation returns to it.
			startPosition = controlled.localPosition;
			startRotation = controlled.localRotation.eulerAngles;
			startScale = controlled.localScale;

			StartCoroutine(Execution());
		}

		/// <summary>
		/// The execution.
		/// </summary>
		/// <returns>The execution.</returns>
		private IEnumerator Execution()
		{
			float baseTime = Time.time;

			// Frame zero shows the curves' start before the first yield.
			ApplyAnimation(0);
			while (Time.time < baseTime + Duration)
			{
				yield return null;

				// The last frame usually overshoots, for example Duration 2 and 2.1 s elapsed
				// gives 1.05. ApplyAnimation clamps it. With Duration 0 the loop never runs, so
				// there is no division by zero.
				float ratio = (Time.time - baseTime) / Duration;
				ApplyAnimation(ratio);
			}
			// Forces the exact end pose whatever the final frame's ratio was.
			ApplyAnimation(1);

			Complete(Sequences.TerminationState.Success);
			// Completion is reported first, and the reset to the start pose happens one frame
			// later.
			yield return null;
			if (resetValues)
			{
				ResetAnimation();
			}
		}

		private void ResetAnimation()
		{
			controlled.localPosition = startPosition;
			controlled.localRotation = Quaternion.Euler(startRotation);
			controlled.localScale = startScale;
		}

		/// <summary>
		/// Applies the animation.
		/// </summary>
		/// <param name="ratio">Ratio.</param>
		void ApplyAnimation(float ratio)
		{
			ratio = Mathf.Clamp01(ratio);
			if (animatePosition)
			{
				//	Apply position animations
				Vector3 eval = EvaluateCurves(ratio, posXCurve, posYCurve, posZCurve);
				controlled.localPosition = startPosition + eval;
			}

			if (animateRotation)
			{
				//	Apply rotation animations
				Vector3 moar = EvaluateCurves(ratio, rotXCurve, rotYCurve, rotZCurve);
				// Rotation curves are in radians and are added to the starting Euler angles in
				// degrees. A curve value of 1.5708 adds 90 degrees.
				moar = startRotation + Mathf.Rad2Deg * moar;
				controlled.localRotation = Quaternion.Euler(moar);
			}

			if (animateScale)
			{
				//	Apply scale animations
				Vector3 eval = EvaluateCurves(ratio, scaleXCurve, scaleYCurve, scaleZCurve);
				// When set, curve values multiply the starting scale, so the default one-curves
				// keep it unchanged. Otherwise the values are the absolute scale.
				if (useOriginalScale)
				{
					controlled.localScale = new Vector3(startScale.x * eval.x, startScale.y * eval.y, startScale.z * eval.z);
				}
				else
				{
					controlled.localScale = new Vector3(eval.x, eval.y, eval.z);
				}
			}
		}

		protected override void DoValidation()
		{
			base.DoValidation();
		}

		protected override void DoSkip()
		{
			// Stopping the coroutine first keeps it from writing another frame over the pose
			// chosen here.
			StopAllCoroutines();

			// A skip lands on the same final state a full run leaves: the start pose with
			// resetValues, the end pose without.
			if (!resetValues)
			{
				ApplyAnimation(1);
			}
			else
			{
				ResetAnimation();
			}

			Complete(Sequences.TerminationState.Success);
		}

		private Vector3 EvaluateCurves(float ratio, AnimationCurve x, AnimationCurve y, AnimationCurve z)
		{
			return new Vector3(x.Evaluate(ratio), y.Evaluate(ratio), z.Evaluate(ratio));
		}

		//	-------
		//	 Props
		//	-------

		[SerializeField]
		private bool resetValues = false;

		public Transform controlled;

		[SerializeField]
		private bool animatePosition = false;
		[SerializeField]
		private bool animateRotation = false;
		[SerializeField]
		private bool animateScale = false;

		Vector3 startPosition;
		Vector3 startRotation;
		Vector3 startScale;


		[SerializeField]
		private AnimationCurve posXCurve = ZeroCurve;
		[SerializeField]
		private AnimationCurve posYCurve = ZeroCurve;
		[SerializeField]
		private AnimationCurve posZCurve = ZeroCurve;
		[SerializeField]
		private AnimationCurve rotXCurve = ZeroCurve;
		[SerializeField]
		private AnimationCurve rotYCurve = ZeroCurve;
		[SerializeField]
		private AnimationCurve rotZCurve = ZeroCurve;
		[SerializeField]
		private AnimationCurve scaleXCurve = OneCurve;
		[SerializeField]
		private AnimationCurve scaleYCurve = OneCurve;
		[SerializeField]
		private AnimationCurve scaleZCurve = OneCurve;

		[SerializeField]
		public bool useOriginalScale = true;
	}
}
