using System.Collections;
using System.Collections.Generic;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has gone through a given set of states, plus a number of optional ones.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For States")]
    public class WaitForStatesTutorial : FixedTimeEventBehaviour
    {
        [SerializeField]
        private string[] states;
        [SerializeField]
        private string[] optionalStates;
        [SerializeField]
        private int requiredOptional = 1;

        private Coroutine execution;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        protected override void Execute()
        {
            execution = StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            // Copies so matched states can be removed without touching the serialized arrays.
            var statesPending = new List<string>(states);
            var optionalStatesPending = new List<string>(optionalStates);

            // Runs until every required state is seen and at least requiredOptional optional ones
            // are. Example: 4 optional, 1 required stops once 3 or fewer remain.
            while (statesPending.Count > 0
                   || optionalStatesPending.Count > optionalStates.Length - requiredOptional)
            {
                var currentStateName = Level_Controller.player.currentState.uniqueName;
                // At most one entry per list is removed per sample, so duplicate names need
                // separate visits.
                for (var i = 0; i < statesPending.Count; i++)
                {
                    if (currentStateName == statesPending[i])
                    {
                        statesPending.RemoveAt(i);
                        break;
                    }
                }
                for (int i = 0; i < optionalStatesPending.Count; i++)
                {
                    if (currentStateName == optionalStatesPending[i])
                    {
                        optionalStatesPending.RemoveAt(i);
                        break;
                    }
                }

                // Sampled every 0.1 s, so a state shorter than that may be missed.
                yield return new WaitForSeconds(0.1f);
                if (!Level_Controller.player)
                {
                    // Scene switch, cancel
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
