/*
 * Waits the step's Duration, then enables movement on the first MovablePlatform found under this
 * object's great-grandparent. Skipping completes at once without enabling the lift.
 */
using UnityEngine;
using System.Collections;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Sequence/Event: ActivateLift")]
    class ActivateLiftEvent : FixedTimeEventBehaviour
    {

        public override bool RunIfSkipping
        {
            get
            {
                return true;
            }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        public IEnumerator Execution()
        {
            yield return new WaitForSeconds(Duration);
            // Requires three ancestors. The search covers the great-grandparent itself and its
            // descendants, and returns null if none is found.
            MovablePlatform m =transform.parent.parent.parent.GetComponentInChildren<MovablePlatform>();
            if (m != null)
            {
                m.enableMove = true;
            }
            Complete(Sequences.TerminationState.Success);
        }

        protected override void DoSkip()
        {
            StopAllCoroutines();
            Complete(Sequences.TerminationState.Success);
        }
    }
}
