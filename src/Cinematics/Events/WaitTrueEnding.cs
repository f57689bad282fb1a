/*
 * Forces the player's part character to scuttle and makes Quassy_Enemy unharmable. It then polls
 * until the character can no longer be scuttled. After that, it restores harm and sets the enemy's
 * health to 1 before reporting success. OnDestroy applies the same restoration if the event is
 * still running.
 */
using System.Collections;
using static CombatSystem;
using Sequences;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Sequence/Event: Wait for True Ending")]
    public class WaitTrueEnding : TimedEventBehaviour
    {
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
            Level_Controller.player.part_character.ForceScuttle();
            Quassy_Enemy.canBeHarmed = false;
            while (Level_Controller.player.part_character.CanBeScuttled)
            {
                // Polls every 0.15 s on fast frames, and every frame once frames take 0.15 s or
                // longer.
                if (Time.deltaTime < 0.15f)
                {
                    yield return new WaitForSeconds(0.15f);
                }
                else
                {
                    yield return null;
                }
            }
            Quassy_Enemy.canBeHarmed = true;
            Quassy_Enemy._instance.currentHealth = 1;
            Complete(TerminationState.Success);
        }

        private void OnDestroy()
        {
            // Only a running event changed canBeHarmed, so it is restored only in that case.
            if (Running)
            {
                StopAllCoroutines();
                Quassy_Enemy.canBeHarmed = true;
                Quassy_Enemy._instance.currentHealth = 1;
            }
        }
    }
}
