/*
 * Spreads cures heals of amountPerCure evenly over the modifier's length, starting with one heal
 * in DoInit.
 */
using UnityEngine;

namespace Terrain.Triggers
{
	class RegenerationModifier: Player_Modifier
	{
		private float period;
		private float nextHealTime;

		[SerializeField] private int cures = 4;
		[SerializeField] private int amountPerCure = 1;

		public override void DoInit(Player_CharacterController player)
		{
			// With a length of 3 and 4 cures, the period is 1 s. The player heals at start and
			// once elapsed time passes 1 s and then 2 s. DoEnd adds the fourth heal because the 3
			// s mark is within half a period of the end.
			this.period = this.modifierLength / (this.cures - 1);
			this.nextHealTime = this.period;
			player.CurrentHealth += this.amountPerCure;
		}

		public override void DoUpdate(Player_CharacterController player)
		{
			if(this.nextHealTime < this.timeEllapsed)
			{
				this.nextHealTime += this.period;
				player.CurrentHealth += this.amountPerCure;
			}
		}

		public override void DoEnd(Player_CharacterController player)
		{
			if (this.nextHealTime - this.timeEllapsed < this.period * 0.5f) // si l'ultima cura esta suficientment a prop de finalitzar el modificador, li donem l'extra
			{
				player.CurrentHealth += this.amountPerCure;
			}
		}
	}
}
