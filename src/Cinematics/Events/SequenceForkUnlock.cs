/*
 * Fork whose yes branch is taken when the named unlock's value is above zero, read each time
 * Condition is evaluated.
 */
using UnityEngine;
using Sequences;

namespace Cinematics.Events
{
	[AddComponentMenu("Events: Unlock dependant fork")]
	public class SequenceForkUnlock : SequenceFork
	{
		[SerializeField]private string unlock = string.Empty;
		
		protected override bool Condition
		{
			get
			{
				var ul = GameFlow.Unlocks.Unlock_System.GetUnlock(unlock);
				return ul.unlock_value > 0;
			}
		}
	}
}
