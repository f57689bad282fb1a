/*
 * Breaking this blocker stuns the boss through its Boss1_2_LegArmor and disables its collider.
 */
using UnityEngine;

public class Boss1_2_LegCore : Armor_Blocker {

	public override void ArmorBreak(Enemy_CharacterController enemy)
	{
		((Boss1_2_LegArmor) armor).BreakLeg();
		GetComponent<Collider>().enabled = false;
	}
}
