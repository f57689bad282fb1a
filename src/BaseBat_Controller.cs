using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chooses the next attack at random and avoids picking the same one twice in a row when more than
/// one exists.
/// </summary>
public class BaseBat_Controller : BladeOnAStick_Controller {
    public List<BaseBat_StandardAttack_State> randomStates = new List<BaseBat_StandardAttack_State> ();

    private BaseBat_StandardAttack_State nextState;

    public BaseBat_StandardAttack_State NextState {
        get {
            return nextState;
        }
    }

    public void SetNextRandomState () {
        // The int overload of Random.Range excludes its max, so index already stays below Count.
        int index = Random.Range (0, randomStates.Count);
        if (index == randomStates.Count) {
            index--;
        }
        
        // A repeat pick moves to a neighbour. The edges step inward and the middle goes up or down
        // at even odds. With a single state the pick is kept.
        if (randomStates.Count > 1 && randomStates[index] == nextState) {
            if (index == 0) {
                index++;
            } else if (index == randomStates.Count - 1) {
                index--;
            } else {
                if (Random.value < 0.5f) {
                    index++;
                } else {
                    index--;
                }
            }
        }

        nextState = randomStates[index];
    }

    public override void PartIsCollected () {
        base.PartIsCollected ();

        SetNextRandomState ();
    }
}
