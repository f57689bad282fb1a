/*
 * Cycles hatchet attacks: one shared static slot holds the next allowed state, set randomly from
 * states each time an attack begins.
 */
using UnityEngine;

public class HatchetAttack : Katana_StandardAttack_State
{
	public CharacterState[] states;

	public bool random = true;

	static CharacterState nextHatchetState;

	public override bool CheckSet ()
	{
		if ((nextHatchetState == this || !nextHatchetState) && base.CheckSet ())
						return true;

		return false;
	}

	public override void SetAttack ()
	{
		base.SetAttack ();
		SetNextHatchetState ();
	}

	void SetNextHatchetState ()
	{		
		int r = (int)Mathf.Round (Random.Range (0f, states.Length - 1));
		nextHatchetState = states [r];
	}

	void OnDestroy(){
		// Clears the shared slot so a destroyed state is not left as the required next attack.
		nextHatchetState = null;
	}
}
