/*
 * Passes each collider entering this trigger to the lens, which decides whether to add a panel.
 */
using UnityEngine;

public class ClockworkLensTrigger : MonoBehaviour {
    public ClockWorkLens_Controller lens;

    void OnTriggerEnter(Collider coll)
    {
        lens.Entered(coll);
    }
}
