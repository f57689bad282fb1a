/*
 * Copies the sequence chosen in the Inspector into the static CutsceneSelector.sequenceToPlay. The
 * choice stays there after this event ends and is seen by any later reader of that field.
 */
using UnityEngine;
using Cinematics;
using Cinematics.Events;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Cutscene")]
public class SetCutscene : EventBehaviour
{
	public CutsceneSelector.SequenceToPlay sequence;
	public override bool RunIfSkipping{
		get { return true; }
	}
	
	public override void Run(){
		CutsceneSelector.sequenceToPlay = sequence;
	}
}
}
