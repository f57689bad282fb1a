/*
 * Keeps a sequence step open while the room's Boss1_1_Enemy exists, has health above zero and has
 * not reached SECTION_3. During that time it pulses every renderer under geometriesToShift between
 * color1 and color2 along curve. When the loop ends, the colours return to color1 and the step
 * completes with Success. If the component is destroyed mid-run, the coroutine stops and the
 * colours are restored the same way. DoSkip is empty, so a skip does not end this wait.
 */
using System.Collections;
using Assets.IUnified;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Boss1 wait 1.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Sequence/Step: Boss 1 First Wait")]
	public class Boss1_Wait1: TimedEventBehaviour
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

		protected override void Execute()
		{
			StartCoroutine(Execution());
		}
		
		protected override void DoSkip()
		{
		}

		private IEnumerator Execution()
		{
			// The room is found by walking up the hierarchy, so this component must sit below a
			// Room_Controller.
			Room_Controller room = this.GetComponentInAncestor<Room_Controller>();
			if (room == null)
			{
				throw new System.InvalidOperationException(
					"WaitForRoomClean event must be child of a Room_Controller.");
			}
			Boss1_1_Enemy boss = room.GetComponentInChildren<Boss1_1_Enemy>();
			// The conditions are checked before each frame's colour update, so a boss already at
			// SECTION_3 ends the step without any pulse.
			while (boss && boss.section != Boss1_1_Enemy.boss_section.SECTION_3 && boss.currentHealth > 0)
			{
				// timeRunning counts seconds of running and is the curve's input, so the curve's
				// horizontal axis is in seconds.
				timeRunning += Time.deltaTime;
				foreach(Transform t in geometriesToShift)
				{
					Renderer[] gameObjectsRenderers = t.GetComponentsInChildren<Renderer>();
					foreach(Renderer r in gameObjectsRenderers)
					{
						r.material.color = Color.Lerp(color1, color2, curve.Evaluate(timeRunning));
					}
				}

				yield return null;
			}
			
			foreach(Transform t in geometriesToShift)
			{
				Renderer[] gameObjectsRenderers = t.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in gameObjectsRenderers)
				{
					r.material.color = color1;
				}
			}
			Complete(Sequences.TerminationState.Success);
		}
		
		void OnDestroy()
		{
			if (Running)
			{
				StopAllCoroutines();
				foreach(Transform t in geometriesToShift)
				{
					Renderer[] gameObjectsRenderers = t.GetComponentsInChildren<Renderer>();
					foreach(Renderer r in gameObjectsRenderers)
					{
						r.material.color = color1;
					}
				}
				
			}
		}
		
		float timeRunning;
		public Transform[] geometriesToShift;
		public Color color1;
		public Color color2;
		public AnimationCurve curve;
	}
}
