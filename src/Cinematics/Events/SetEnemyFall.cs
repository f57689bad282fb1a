/*
 * Calls SlashStateSetter.SetFall. RunIfSkipping is false, unlike most events in this folder.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Slash to Fall")]
public class SetEnemyFall : EventBehaviour {
	public override bool RunIfSkipping{
		get { return false; }
	}
	
	public override void Run(){
			SlashStateSetter.SetFall();
	}
}
}
