/*
 * Timed event that hides the player for Duration, then moves the player to the target's position
 * and rotation and reactivates them; skipping stops the wait and places the player at once.
 */
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Event to place the player at a specified location
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Event: Place Player")]
    class PlacePlayer : FixedTimeEventBehaviour
    {
        /// <summary>
        /// The placement target
        /// </summary>
        public Transform target;

        /// <summary>
        /// To reset player to falling state
        /// </summary>
        public bool setfall = true;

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
            Level_Controller.player.gameObject.SetActive(false);
            yield return new WaitForSeconds(Duration);
            Place();
            Complete(Sequences.TerminationState.Success);
        }

        /// <summary>
        /// Works whether or not Execution has started: StopAllCoroutines cancels any pending wait,
        /// and Place reactivates the player either way.
        /// </summary>
        protected override void DoSkip()
        {
            StopAllCoroutines();
            Place();
            Complete(Sequences.TerminationState.Success);
        }

        /// <summary>
        /// The object is reactivated before the fall state and facing are set, and
        /// ResetPhysicsPosition runs last, after the new transform is in place.
        /// </summary>
        void Place()
        {
            Level_Controller.player.transform.position = target.position;
            Level_Controller.player.transform.rotation = target.rotation;
            Level_Controller.player.gameObject.SetActive(true);
            if (setfall)
            {
                Level_Controller.player.SetFall();
            }
            Level_Controller.player.currentState.moveDir = target.forward;
            Level_Controller.player.ResetPhysicsPosition();
        }
    }
}
