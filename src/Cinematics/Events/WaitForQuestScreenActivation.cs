using System.Collections;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until 
    ///     a trigger is activated, usually through a <see cref="TriggableCanvas"/>.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Event: Wait For Screen")]
    public class WaitForQuestScreenActivation : FixedTimeEventBehaviour
    {

        public TriggableElement screen;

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
            // Waits Duration before polling the screen.
            yield return new WaitForSeconds(Duration);
            var done = false;
            while (!done)
            {
                // Completes as soon as the element reports it is playing; screen must be assigned
                // or this throws.
                if (screen.IsPlaying)
                {
                    done = true;
                }
                yield return null;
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
