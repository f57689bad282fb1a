/*
 * Picks one Quassy_Part call. SetAggressive wins and calls SetWalk; otherwise SetWeak calls
 * SetRespawn; with neither flag set, SetTalk runs. RunIfSkipping is false.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set a state to Quassy")]
public class SetQuassyState : EventBehaviour
{
	public bool SetAggressive;
	public bool SetWeak;
	public override bool RunIfSkipping{
		get { return false; }
	}
	
	public override void Run()
	{
		if(SetAggressive){
			Quassy_Part.SetWalk();
		}else if(SetWeak){
			Quassy_Part.SetRespawn();
		}else{
			Quassy_Part.SetTalk();
		}
    }
}
}
