/*
 * Evade that sets a back flip whenever the evade is not airborne.
 */
using UnityEngine;

public class Eclipse_Evade : Telly_Evade_State{

	public override void SetBehaviour ()
	{
        base.SetBehaviour();

        if(!isAirEvade)
            backFlip = true;
	}
}
