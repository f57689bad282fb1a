/*
 * Puts the player into a CharacterState assigned in the Inspector. First the state component is
 * switched off and each of its animation clips is registered on the player model's Animation under
 * the clip's own name.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set a state to Player")]
public class SetPlayerState : EventBehaviour
{
	public CharacterState stateToSet;
	public override bool RunIfSkipping{
		get { return true; }
	}
	
	public override void Run()
	{
		stateToSet.enabled = false;
		// Clips are added before SetState, so a lookup by clip name already finds them when the
		// state takes over.
		foreach(AnimationClip a in stateToSet.animations){
			(Level_Controller.player.model).GetComponent<Animation>().AddClip(a, a.name);
		}
		Level_Controller.player.SetState(stateToSet);
	}
}
}
