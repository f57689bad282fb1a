/*
 * Calls SetKnockDown on the player held by Level_Controller. RunIfSkipping is true.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set KnockDown to Heart")]
public class SetPlayerKnockDown : EventBehaviour
{
	public CharacterState stateToSet;
	public override bool RunIfSkipping{
		get { return true; }
	}
	
	public override void Run()
	{
        Level_Controller.player.SetKnockDown();
    }
}
}
