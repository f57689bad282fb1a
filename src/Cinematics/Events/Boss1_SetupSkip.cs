/*
 * Cuts short the boss spawn state when less than 90% of it has elapsed, for example 3 of 5 seconds
 * (0.6). It then moves the player to playerPos if one is set and switches the player to walking.
 */
using Assets.IUnified;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Boss1 setup skip.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: SetUp Boss1")]
	public class Boss1_SetupSkip: EventBehaviour
	{
		//	--------------
		//	 EventBehaviour
		//	--------------
		
		public override bool RunIfSkipping
		{
			get
			{
				return true;
			}
		}
		
		public override void Run()
		{
			Boss1_1_Enemy boss = FindObjectOfType<Boss1_1_Enemy>();

			// Skip if the player has not yet awoken the Warden
			if (boss.currentState.type == EnemyState.StateType.SPAWN
				&& boss.currentState.currentTimeInOperation / boss.currentState.duration < 0.9f)
			{
				// The spawn state must be an Enemy_AdvancedState for this cast. The boss jumps
				// straight to that state's nextState.
				boss.SetState(((Enemy_AdvancedState)boss.currentState).nextState);
				if (playerPos)
				{
					Level_Controller.player.transform.position = playerPos.position;
					Level_Controller.player.transform.rotation = playerPos.rotation;

				}
				Level_Controller.player.SetWalk();
			}
		}
		
		public Transform playerPos;
	}
}
