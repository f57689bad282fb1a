/*
 * Sets isSpawning on the Boss1_2_SpawnState found under the enclosing Room_Controller when the
 * event runs. It throws if the event has no Room_Controller ancestor.
 */
using Assets.IUnified;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Activates boss2.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Activate Boss 2")]
	public class Boss2_Activate: EventBehaviour
	{
		//	----------
		//	 Overrides
		//	----------
		
		public override bool RunIfSkipping
		{
			get
			{
				return true;
			}
		}
		
		public override void Run()
		{
			Room_Controller room = this.GetComponentInAncestor<Room_Controller>();
			if (room == null)
			{
				throw new System.InvalidOperationException(
					"SpawnEnemies event must be child of a Room_controller.");
			}
			// The room must contain a Boss1_2_SpawnState somewhere below it for the flag to be
			// set.
			Boss1_2_SpawnState boss = room.GetComponentInChildren<Boss1_2_SpawnState>();
			boss.isSpawning = true;
		}
	}
}
