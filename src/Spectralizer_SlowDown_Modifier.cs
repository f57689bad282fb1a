/*
 * Halves the player's speed factor while active and multiplies it by 1 / 0.5 = 2 at the end,
 * restoring the earlier value.
 */
using UnityEngine;

public class Spectralizer_SlowDown_Modifier : Player_Modifier {
    private float slowFactor = 0.5f;

	public override void DoInit (Player_CharacterController player)
	{
		autoKill = true;
		player.speedFactor = player.speedFactor * slowFactor;
	}

	public override void DoUpdate (Player_CharacterController player)
	{
	}

	public override void DoEnd (Player_CharacterController player)
	{
		player.speedFactor = player.speedFactor * (1f / slowFactor);
	}
}
