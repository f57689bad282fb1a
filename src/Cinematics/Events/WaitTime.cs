using System.Collections;
using System.Collections.Generic;
using Sequences;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which merely waits a
    ///     certain amount of seconds.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Event: Wait")]
    public class WaitTime : FixedTimeEventBehaviour
    {
        public override bool RunIfSkipping
        {
            // Plain waits are skipped outright when the sequence is skipping.
            get { return false; }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            yield return new WaitForSeconds(Duration);
            Complete(TerminationState.Success);
        }

        private void OnDestroy()
        {
			if (Running)
			{
            	StopAllCoroutines();
			}
        }

        protected override void DoSkip()
        {
            // Stops the pending wait so Complete is not called a second time after the skip.
            StopAllCoroutines();
            Complete(TerminationState.Success);
        }
    }
}
