/*
 * Raises the player's maximum health by two units per heart added, so the default of one heart
 * adds 2.
 */
using UnityEngine;

namespace Modifiers.Player.Permanent
{
	public class ExtraLifeModifier: Player_Modifier
	{
		[SerializeField] private int heartsAdded = 1;
		public override void DoInit(Player_CharacterController player)
		{
			base.DoInit(player);
			player.ModifyMaxHealth(2 * heartsAdded);
		}
	}
}
