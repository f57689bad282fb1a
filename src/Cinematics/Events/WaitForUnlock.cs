using System.Collections;
using static CombatSystem;
using Sequences;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until
    ///     the given unlock has a non-zero value.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Sequence/Event: Wait for Unlock")]
    public class WaitForUnlock : TimedEventBehaviour
    {
        public string unlock;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        protected override void DoSkip()
        {
        }

        private IEnumerator Execution()
        {
            // Polls until the named unlock becomes non-zero.
            while (GameFlow.Unlocks.Unlock_System.GetUnlock(unlock).unlock_value==0)
            {
                if (Time.deltaTime < 0.15f)
                {
                    yield return new WaitForSeconds(0.15f);
                }
                else
                {
                    yield return null;
                }
            }

            Complete(TerminationState.Success);
        }

        private void OnDestroy()
        {
            if (Running)
            {
                StopAllCoroutines();
            }
        }
    }
}
