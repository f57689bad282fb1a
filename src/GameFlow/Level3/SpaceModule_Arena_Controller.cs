/*
 * Gives a space module an empty top-room entry hook, so entering that room adds nothing.
 */
using UnityEngine;

namespace GameFlow.Level3
{
	public class SpaceModule_Arena_Controller : SpaceModule_Controller
	{
		private bool done = false;
		protected override void TopRoomEntered()
		{
		}
	}
}
