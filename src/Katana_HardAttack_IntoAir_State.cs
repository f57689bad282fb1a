/*
 * Starts each attack with an empty list of snap modifiers.
 */
using UnityEngine;
using System.Collections.Generic;
public class Katana_HardAttack_IntoAir_State : Katana_StandardAttack_State 
{		
	List<Enemy_SnapToPosition_Modifier> enemiesInAttack;
	
	public override void SetAttack()
	{
		base.SetAttack();
		enemiesInAttack = new List<Enemy_SnapToPosition_Modifier>();
	}
}
