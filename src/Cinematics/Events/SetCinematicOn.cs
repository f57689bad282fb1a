/*
 * Shows the cinematic HUD with skipping turned off; nothing in it hides the HUD again.
 */
using UnityEngine;
using Sequences;

namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Set cinematic in")]
	public class SetCinematicOn: EventBehaviour
	{
		
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		public override void Run()
		{
			GUI_HUD.Instance.cinematicHUD.SetCinematicIn(false);
		}
		
	}
}
