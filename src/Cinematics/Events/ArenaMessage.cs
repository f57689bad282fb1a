/*
 * Shows a warning or clear message on the arena HUD for the event's Duration, then removes it and
 * completes with Success. Execute starts the Execution coroutine. DoSkip stops that coroutine and
 * clears the message at once, so a skip never leaves the message showing.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Presents a message on an arena display.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Arena message")]
	public class ArenaMessage: FixedTimeEventBehaviour
	{
		public enum Message
		{
			Warning = 0,
			Clear = 1,
		}

		//	----------
		//	 Overrides
		//	----------
		
		public override bool RunIfSkipping
		{
			get
			{
				return false;
			}
		}
		
		protected override void Execute()
		{
			StartCoroutine(Execution());
		}

		public IEnumerator Execution()
		{
			switch (message)
			{
				case Message.Warning:
					GUI_HUD.Instance.arenaHUD.SetArenaWarning();
					break;
				case Message.Clear:
					GUI_HUD.Instance.arenaHUD.SetArenaClear();
					break;				
				// Any other value, such as an integer cast to Message, throws before anything is
				// shown or waited on.
				default:
					throw new InvalidOperationException(string.Concat(
						"Unknown arena message '",
						message,
						"'"));
			}

			yield return new WaitForSeconds(Duration);
			GUI_HUD.Instance.arenaHUD.ClearMessage();

			Complete(Sequences.TerminationState.Success);
		}
		
		protected override void DoSkip()
		{
			StopAllCoroutines();
			GUI_HUD.Instance.arenaHUD.ClearMessage();
			
			Complete(Sequences.TerminationState.Success);
		}
		
		[SerializeField]
		private Message message = Message.Warning;
	}
}
