/*
 * Adds the configured amounts to the player's three hit resistances on start. It plays the
 * level-up sound if at least one amount is positive; zero or negative amounts still apply but
 * cannot trigger the sound alone.
 */
using Audio;
using UnityEngine;

namespace Modifiers.Player.Permanent
{
	public class PermanentResistanceModifier: Player_Modifier
	{
		[SerializeField] private int physicResistance = 2;
		[SerializeField] private int plasmaResistance = 2;
		[SerializeField] private int electricResistance = 2;

		public override void DoInit(Player_CharacterController player)
		{
			if (physicResistance > 0 || plasmaResistance > 0 || electricResistance > 0)
			{
				MainAudioController.PlaySound(SoundType.LevelUp);
			}
			player.physicalHitResistance += physicResistance;
			player.plasmaHitResistance += plasmaResistance;
			player.electricalHitResistance += electricResistance;
		}
	}
}
