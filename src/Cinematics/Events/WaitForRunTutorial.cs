using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has started running.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Run")]
    public class WaitForRunTutorial : FixedTimeEventBehaviour
    {
        public override bool RunIfSkipping
        {
            get { return true; }
        }

        private Coroutine execution;

        protected override void Execute()
        {
            execution = StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            yield return new WaitForSeconds(Duration);
            // Polls every 0.1 s until the player enters the run state.
            while (Level_Controller.player.currentState.stateType !=
                   CharacterState.StateType.RUN)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Extra second after running starts before the step completes.
            yield return new WaitForSeconds(1);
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
