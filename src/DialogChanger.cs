/*
 * On Start, checks each change set and, where its unlock's value equals valueToCheckFor, sets the
 * sequence's DialogID to that set's dialog. Sets are checked in order, so when several match, the
 * last one wins.
 */
using UnityEngine;
using Cinematics.Dialog;
using GameFlow.Unlocks;

public class DialogChanger : MonoBehaviour {

	public SpeechSequence sequence;

	[System.Serializable]
	public class DialogChangeSet{
		public string unlockName;
		public int valueToCheckFor;
		public string dialog;
	}

	public DialogChangeSet[] dialogSets;

	// Use this for initialization
	void Start () {
		foreach(DialogChangeSet set in dialogSets){
			Unlock unlock = Unlock_System.GetUnlock(set.unlockName);
			// The match is exact, so a set checking for 1 does not fire when the unlock value is
			// 2.
			if(set.valueToCheckFor == unlock.unlock_value){
				sequence.DialogID = set.dialog;
			}
		}
	}
}
