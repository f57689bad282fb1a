/*
 * Clears hasSpawned on the spawner of every visited room; unvisited rooms and rooms without a
 * spawner are left alone.
 */
using UnityEngine;
using Sequences;

namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Quest Event: Respawn visited rooms")]
	public class QuassyQuest1Respawn : EventBehaviour
	{
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		public override void Run()
		{
			foreach(Room_Controller room in Level_Controller.roomList)
			{
				if(room.Visited && room.spawnerToUse != null)
				{
					room.spawnerToUse.hasSpawned = false;
				}
			}

		}
	}
}
