using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has evaded an enemy attack.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Evade")]
    public class WaitForEvadeTutorial : FixedTimeEventBehaviour
    {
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
            // Waits Duration first so the prompt shows before checks begin.
            yield return new WaitForSeconds(Duration);
            var done = false;
            // Assumes an enemy exists in the scene; the loop reads it every frame without a null
            // check.
            var enemy = FindObjectOfType<Enemy_CharacterController>();
            var previoustime = 0f;
            while (!done)
            {
                // Succeeds only when the enemy's attack progress crosses the first activation
                // point of its first attack this frame, while the player is evading and
                // invulnerable. Progress is a fraction of duration, e.g. 0.4 on one frame and 0.6
                // the next crosses a point at 0.5.
                if ((Level_Controller.player.currentState.stateType ==
                     CharacterState.StateType.EVADE) && Level_Controller.player.invulnerable &&
                    enemy.currentState.type == EnemyState.StateType.ATTACK &&
                    previoustime < enemy.currentState.attacks[0].activationPoints[0] &&
                    (enemy.currentState.currentTimeInOperation / enemy.currentState.duration) >
                    enemy.currentState.attacks[0].activationPoints[0])
                {
                    done = true;
                }

                if (enemy.currentState.type == EnemyState.StateType.ATTACK)
                {
                    // Remembered only during attacks, so the crossing test compares against the
                    // last attack frame.
                    previoustime = enemy.currentState.currentTimeInOperation /
                                   enemy.currentState.duration;
                }

                // Keeps the enemy at full health so it cannot die before the evade is done.
                enemy.currentHealth = enemy.maxHealth;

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
