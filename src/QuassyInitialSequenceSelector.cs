/*
 * At start, reads the unlock named by unlock and keeps one of two sequence components: a value
 * above zero destroys SequenceNo, otherwise SequenceYes is destroyed.
 */
using UnityEngine;

public class QuassyInitialSequenceSelector : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GameFlow.Unlocks.Unlock QuassyQuest1Done = GameFlow.Unlocks.Unlock_System.GetUnlock(this.unlock);

        if (QuassyQuest1Done.unlock_value > 0)
        {
            Destroy(this.SequenceNo);
        }
        else
        {
            Destroy(this.SequenceYes);
        }
	}

    public string unlock;
    public Component SequenceNo;
    public Component SequenceYes;
}
