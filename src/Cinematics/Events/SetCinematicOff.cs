/*
 * Hides the cinematic HUD at once; it is the counterpart to SetCinematicOn.
 */
using UnityEngine;
using Sequences;


namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Set cinematic out")]
	public class SetCinematicOff: EventBehaviour
	{
		
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		public override void Run()
		{
			GUI_HUD.Instance.cinematicHUD.SetCinematicOut();
		}
	}
}
