/*
 * Hands an EnemyState assigned in the Inspector to SlashStateSetter.SetState. RunIfSkipping is
 * false.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set a state to Slash")]
public class SetEnemyState : EventBehaviour
{
	public EnemyState stateToSet;
	public override bool RunIfSkipping{
		get { return false; }
	}
	
	public override void Run()
	{
		// Disabled before the hand-off, so the setter always receives the component switched off.
		stateToSet.enabled = false;
        SlashStateSetter.SetState(stateToSet);
    }
}
}
