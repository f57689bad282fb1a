/*
 * A tutorial step that completes once the player's current state has matched every name in states.
 * It checks once per frame. In unordered mode, each name can be matched at any time, and matches
 * are remembered. In ordered mode, a progress index moves forward through the array. The step
 * cancels itself if the player disappears, which the code treats as a scene change. A skip stops
 * the coroutine and reports success.
 */
using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has done a given set of attack combos.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Combo")]
    public class WaitForComboTutorial : FixedTimeEventBehaviour
    {
        /// <summary>
        /// Names compared against the player's currentState.uniqueName.
        /// </summary>
        public string[] states;
        /// <summary>
        /// When true, the states must be reached in array order. When false, any order counts.
        /// </summary>
        public bool hasToBeInOrder;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        /// <summary>
        /// Kept so that DoSkip can stop just this coroutine.
        /// </summary>
        private Coroutine execution;

        protected override void Execute()
        {
            execution = StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            var statesDone = new bool[states.Length];
            for (var i = 0; i < statesDone.Length; i++)
            {
                statesDone[i] = false;
            }

            var done = false;
            var index = 0;
            while (!done)
            {
                // With an empty states array, allDone stays true, so the step finishes after one
                // frame.
                if (!hasToBeInOrder)
                {
                    var allDone = true;
                    for (var i = 0; i < statesDone.Length; i++)
                    {
                        if (!statesDone[i])
                        {
                            if (Level_Controller.player.currentState.uniqueName == states[i])
                            {
                                statesDone[i] = true;
                            }
                            else
                            {
                                allDone = false;
                            }
                        }
                    }

                    if (allDone)
                    {
                        done = true;
                    }
                }
                else if ((Level_Controller.player.currentState.uniqueName == states[index]) ||
                         (index > 0 && Level_Controller.player.currentState.uniqueName == states[index - 1]))
                {
                    // Staying in the previously matched state keeps progress. For example, with
                    // ["A","B"], entering A sets index to 1, lingering in A keeps it at 1, and
                    // entering B reaches 2, which is the length, so the step is done.
                    if (Level_Controller.player.currentState.uniqueName == states[index])
                    {
                        index++;
                        if (index == states.Length)
                        {
                            done = true;
                        }
                    }
                }
                else
                {
                    // Any state that is neither the expected one nor the last one matched restarts
                    // the sequence from the first name.
                    index = 0;
                }


                yield return null;

                // This check runs after the yield, so the player is tested one frame after the
                // last comparison.
                if (!Level_Controller.player)
                {
                    // Scene change; abort
                    Complete(TerminationState.Cancelled);
                    yield break;
                }
            }

            Complete(TerminationState.Success);
        }

        protected override void DoSkip()
        {
            if (execution != null)
            {
                StopCoroutine(execution);
                execution = null;
            }

            Complete(TerminationState.Success);
        }
    }
}
