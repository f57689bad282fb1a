/*
 * Timed event that hides the Quassy_Part instance's enemy object for Duration, then places it at
 * the target and reactivates it; skipping places it immediately.
 */
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Sequence/Event: Place Quassy")]
    class PlaceQuassy : FixedTimeEventBehaviour
    {
        /// <summary>
        /// The destination target
        /// </summary>
        public Transform target;

        /// <summary>
        /// the quassy game object
        /// </summary>
        GameObject q;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        public IEnumerator Execution()
        {
            // The object is captured here so that Place and a later skip act on the same object
            // that was hidden.
            q = Quassy_Part._instance.enemy.gameObject;
            q.SetActive(false);
            yield return new WaitForSeconds(Duration);
            Place();
            Complete(Sequences.TerminationState.Success);
        }

        protected override void DoSkip()
        {
            // If Execution has not run, q is not captured yet, so capture it here.
            StopAllCoroutines();
            if (q == null)
                q = Quassy_Part._instance.enemy.gameObject;
            Place();
            Complete(Sequences.TerminationState.Success);
        }

        /// <summary>
        /// Moves and reactivates q only; unlike the player placement, no physics position reset is
        /// done here.
        /// </summary>
        void Place()
        {
            q.transform.position = target.position;
            q.transform.rotation = target.rotation;
            q.gameObject.SetActive(true);
        }
    }
}
