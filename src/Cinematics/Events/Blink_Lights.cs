/*
 * Flickers every renderer under lightGeometry between an on texture and an off texture for the
 * event's Duration. It then leaves them on or off according to leaveLightsOn. Each frame picks on
 * with a probability equal to mainLightsCurve at elapsed time over Duration, so a curve value of
 * 0.8 gives roughly 80% of frames on. A skip stops the flicker and sets the final texture at once.
 */
using System.Collections;
using Assets.IUnified;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Randomly toggles 2 textures based on mainLightsCurve.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Blink Texture Light")]
	public class Blink_Lights: FixedTimeEventBehaviour
	{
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
			StartCoroutine(Execution());
		}
		
		private IEnumerator Execution()
		{
			float baseTime = Time.time;
			
			while (Time.time < baseTime + Duration)
			{
				// The first texture change happens one frame after the start, not at time zero.
				yield return null;
				
				float ratio = (Time.time - baseTime) / Duration;
				float rand = Random.value;
				
				// Random.value lies in [0,1], so a curve value at or below 0 always picks off, and
				// a value above 1 always picks on.
				Texture tex = rand < mainLightsCurve.Evaluate(ratio) ? lightTextureOn : lightTextureOff;
				
				// Renderers are looked up again every frame, so children added or removed during
				// the event are affected too.
				Renderer[] gameObjectsRenderers = lightGeometry.GetComponentsInChildren<Renderer>();
				foreach(Renderer mr in gameObjectsRenderers)
				{
					mr.material.mainTexture = tex;
				}
			}
			
			SetFinalTextures();
			
			Complete(Sequences.TerminationState.Success);
			yield return null;
		}
		
		protected override void DoValidation()
		{
			base.DoValidation();
		}

		protected override void DoSkip()
		{
			StopAllCoroutines();
			SetFinalTextures();
			
			Complete(Sequences.TerminationState.Success);
		}
		
		/// <summary>
		/// Sets the lights to their final textures based on the flag leaveLightsOn.
		/// </summary>
		void SetFinalTextures()
		{
			Texture tex = leaveLightsOn? lightTextureOn : lightTextureOff;
			Debug.Log("Setting as final texture "+tex.name);
			Renderer[] gameObjectsRenderers = lightGeometry.GetComponentsInChildren<Renderer>();
			foreach(Renderer mr in gameObjectsRenderers)
			{
				// Reading Renderer.material gives each renderer its own material instance, so the
				// shared material asset is not edited.
				mr.material.mainTexture = tex;
			}
		}


		public Texture lightTextureOff;
		public Texture lightTextureOn;

		public GameObject lightGeometry;
		public AnimationCurve mainLightsCurve;
		
		[SerializeField]
		private bool leaveLightsOn = true;
	}
}
