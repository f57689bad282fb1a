/*
 * Adds increaseAmm to a named unlock value and sets a second unlock to 1, always persistent, once
 * the new value reaches secondaryUnlockNumber.
 */
using UnityEngine;
using Sequences;
namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Increase Unlock")]
	public class SecurityStationEvent: EventBehaviour
	{
		public string unlockname;
		public string secondaryUnlock;
		public int secondaryUnlockNumber;
		public int increaseAmm = 1;
		
		public bool persistent = true;
		
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		public override void Run()
		{
			GameFlow.Unlocks.Unlock waveReached = GameFlow.Unlocks.Unlock_System.GetUnlock(unlockname);		
			int newWaveUnlock = waveReached.unlock_value + increaseAmm;
			
			GameFlow.Unlocks.Unlock_System.SetUnlock(unlockname, newWaveUnlock, persistent);
			
			// Example: value 2, increaseAmm 1 and secondaryUnlockNumber 3 give 3, which sets the
			// second unlock; each later run sets it again.
			if(newWaveUnlock >= secondaryUnlockNumber )
			{
				
				GameFlow.Unlocks.Unlock_System.SetUnlock(secondaryUnlock, 1, true);
				
			}
		
		
		}
		
	}
}
