/*
 * Turns the chainsaw collider's SawActive flag on when this enemy state starts and off when it
 * ends.
 */
using UnityEngine;

public class BigGrunt_AdvanceChainsawCharge_EnemyState : Enemy_AdvancedState
{	
	
	public BigGrunt_ChainSaw_Collider chainsaw;
	
	
	public override void SetAdvancedState ()
	{
		chainsaw.SawActive = true;
	}
	
	public override void EndAdvanceState ()
	{
		chainsaw.SawActive = false;
	}
	
	
	
}
