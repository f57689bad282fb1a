/*
 * An attack state around a shoulder pointer: it starts aiming on entry, moves to nextState as soon
 * as the pointer reports a shot, and calls UnAim on exit.
 */
using UnityEngine;

public class BigGrunt_ShoulderShoot_State : Enemy_AdvancedAttack {

	public BigGrunt_ShoulderPointer pointer;

	public override void SetAdvancedState ()
	{
		pointer.Aim();
	}

	public override void UpdateMovement ()
	{
		base.UpdateMovement ();
		if (pointer.hasShot) {
			enemy.SetState(nextState);
		}
	}
	
	public override void EndAdvanceState ()
	{
		pointer.UnAim ();
	}
}
