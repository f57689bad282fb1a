/*
 * Electric recovery state that turns blockers on when entered and off when it ends.
 */
using UnityEngine;

public class Boss1_ElectricRecover : Enemy_AdvancedState{
 
	public override void SetAdvancedState ()
	{
		ActivateBlockers();
	}

	public override void EndAdvanceState ()
	{
		DeActivateBlockers();
	}

}
