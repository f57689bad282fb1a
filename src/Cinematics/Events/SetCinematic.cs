/*
 * Shows the cinematic HUD for Duration seconds, optionally forcing a time scale, and hides it
 * again at the end or on skip. When skipping is allowed, it forwards the HUD's skip request to a
 * configured skippable target.
 */
using System.Collections;
using UnityEngine;
using Sequences;


namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Set cinematic")]
	public class SetCinematic : FixedTimeEventBehaviour
	{
		[SerializeField]
		private bool allowSkipping = false;
		[SerializeField]
		private ISkippableProxy skippable;
		
		private ISkippable Skippable
		{
			get
			{
				// Returns null when no proxy is assigned, which the loop treats as nothing to
				// skip.
				return skippable == null ? null : skippable.Result;	
			}
		}
		
		/// <summary>
		/// Handle from TimeWrapper.OverrideTime; the normal end and DoSkip both dispose and clear
		/// it.
		/// </summary>
		private System.IDisposable timeDisposer;
		
		[SerializeField]
		private bool forceTimeScale = true;
		
		[SerializeField]
		private float timeScale = 1.0f;
		
		public override bool RunIfSkipping
		{
			get { return false; }
		}
		
		protected override void Execute()
		{
			StartCoroutine (Execution ());
		}
		
		IEnumerator Execution()
		{
			if(forceTimeScale)
			{
				timeDisposer = TimeWrapper.OverrideTime(timeScale);
			}

			GUI_HUD.Instance.cinematicHUD.SetCinematicIn(allowSkipping);
			
			if(allowSkipping)
			{
				float endTime = Time.time + Duration;
				
				while(Time.time < endTime)
				{
					// Checked every frame until time runs out, so Skip may be called on several
					// frames while the HUD flag stays set.
					if(!Game_Controller.isInControl && GUI_HUD.Instance.cinematicHUD.cinematicSkipped && Skippable != null)
					{
						Skippable.Skip();
					}
					
					yield return null;
				}
			}
			else
			{
				yield return new WaitForSeconds(Duration);
			}
			
			GUI_HUD.Instance.cinematicHUD.SetCinematicOut();

			if(timeDisposer != null)
			{
				timeDisposer.Dispose();
				timeDisposer = null;
			}
			
			this.Complete (TerminationState.Success);
		}
		
		protected override void DoSkip()
		{
		
			StopAllCoroutines();
			
			GUI_HUD.Instance.cinematicHUD.SetCinematicOut();

			if(timeDisposer != null)
			{
				timeDisposer.Dispose();
				timeDisposer = null;
			}

			
			this.Complete (TerminationState.Success);
			
		}
		
	}
}
