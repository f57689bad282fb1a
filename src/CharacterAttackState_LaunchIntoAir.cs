/*
 * Gives each launch attack a fresh, empty list of snap-to-position modifiers when the attack is
 * set up.
 */
using System.Collections.Generic;

public class CharacterAttackState_LaunchIntoAir : CharacterAttackState
{
	private List<Enemy_SnapToPosition_Modifier> enemiesInAttack;

	public override void SetAttack()
	{
		base.SetAttack();
		enemiesInAttack = new List<Enemy_SnapToPosition_Modifier>();
	}
}
