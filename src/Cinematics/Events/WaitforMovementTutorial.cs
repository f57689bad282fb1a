using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has traveled a given distance.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Movement")]
    public class WaitforMovementTutorial : FixedTimeEventBehaviour
    {
        /// <summary>
        /// Reference point for distance; reset after every counted move.
        /// </summary>
        private Vector3 originalVector = Vector3.zero;
        private float timeBetweenReads = 0.25f;
        private int numberReads = 3;
        private float distance = 2f;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            // Distance is measured from where the player stood when the step started.
            originalVector = Level_Controller.player.transform.position;
            var done = false;
            var reads = 0;
            while (!done)
            {
                // Height is dropped so jumping or falling does not count as travel.
                var origin = originalVector;
                origin.y = 0;
                var pos = Level_Controller.player.transform.position;
                pos.y = 0;
                // Each time the player is more than distance units away horizontally, one read
                // counts and the reference moves to the current position. With 2 units and 3 reads
                // that is at least about 6 units in all.
                if (Vector3.Distance(origin, pos) > distance)
                {
                    originalVector = Level_Controller.player.transform.position;
                    reads++;
                    if (reads >= numberReads)
                    {
                        done = true;
                    }
                }
                yield return new WaitForSeconds(timeBetweenReads);
                if (!Level_Controller.player)
                {
                    // Scene change
                    Complete(TerminationState.Cancelled);
                    yield break;
                }
            }

            Complete(TerminationState.Success);
        }

        protected override void DoSkip()
        {
            StopAllCoroutines();
            Complete(TerminationState.Success);
        }
    }
}
