/*
 * Holds the sequence until the player has a default weapon, polling once per frame; it completes
 * when the weapon appears or when no player exists.
 */
using System.Collections;
using UnityEngine;
using Sequences;

namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Quest Event: Wait For Pickup")]
	public class Level1Pickup : FixedTimeEventBehaviour
	{
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		Coroutine execution;
		
		protected override void Execute()
		{
			execution = StartCoroutine(Execution());
		}
		
		IEnumerator Execution()
		{
			while(Level_Controller.player && !Level_Controller.player.defaultWeapon)
			{
				yield return null;
			}
			
			this.Complete(TerminationState.Success);
		}

		protected override void DoSkip()
		{
			if(execution != null)
			{
				// Stops only this coroutine, through its stored handle.
				StopCoroutine(execution);
				execution = null;
			}
			this.Complete(TerminationState.Success);
		}
	}
}
