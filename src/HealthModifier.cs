/*
 * Heals the player by healthRecovered on start and zeroes its length so the modifier ends at once.
 */
using UnityEngine;

public class HealthModifier : Player_Modifier
{
	[SerializeField] private int healthRecovered = 4;

	public override void DoInit(Player_CharacterController player)
	{
		base.DoInit(player);
		player.CurrentHealth += healthRecovered;
		this.modifierLength = 0.0f;
	}
}
