/*
 * Declares an advanced enemy state that adds no behaviour beyond Enemy_AdvancedState.
 */
using UnityEngine;

public class BigGrunt_AdvancedFall_EnemyState : Enemy_AdvancedState
{
	
	
}
