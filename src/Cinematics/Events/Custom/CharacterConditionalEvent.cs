/*
 * Base class for events that act on whether the current player's character permits the restriction
 * chosen in the inspector. The check is evaluated again on every read of IsConditionMet.
 */
using UnityEngine;

namespace Cinematics.Events.Custom {
	///<summary>Act only if a character condition is met</summary>
	public abstract class CharacterConditionalEvent : TimedEventBehaviour {
		[SerializeField][Tooltip("Select the character property this branch depends on.")] private Telly_Controller.Restriction characterMustAllow;

		protected bool IsConditionMet {
			get {
				Telly_Controller player = Level_Controller.player.CharacterPart;
				return player.AllowsPlaying(characterMustAllow);
			}
		}
	}
}
