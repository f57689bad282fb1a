using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has jumped a given number of times.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Jump")]
    public class WaitForJumpTutorial : FixedTimeEventBehaviour
    {
        /// <summary>
        /// Jumps required before the step completes.
        /// </summary>
        private int numberReads = 2;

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
            yield return new WaitForSeconds(Duration);
            var done = false;
            var actual = false;
            var reads = 0;
            while (!done)
            {
                if (Level_Controller.player.currentState.stateType == CharacterState.StateType.JUMP)
                {
                    // actual marks that the current jump was already counted, so a jump lasting
                    // several samples counts once.
                    if (!actual)
                    {
                        actual = true;
                        reads++;
                        if (reads >= numberReads)
                        {
                            done = true;
                        }
                    }

                    // Sampling every 0.1 s; a jump shorter than that can be missed.
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    // Leaving the jump state re-arms counting for the next jump.
                    actual = false;
                    yield return new WaitForSeconds(0.1f);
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
