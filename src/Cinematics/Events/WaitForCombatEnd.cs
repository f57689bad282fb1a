using System;
using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until
    ///     the <see cref="EnemySpawner"/> ancestor is dead.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Sequence/Event: Wait for combat end")]
    public class WaitForCombatEnd : TimedEventBehaviour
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
            // Falls back to the first spawner below the room ancestor when the step is not under a
            // spawner.
            var spawner = this.GetComponentInAncestor<EnemySpawner>();
            if (spawner == null)
            {
                var room = this.GetComponentInAncestor<Room_Controller>();
                if (room != null)
                {
                    spawner = room.GetComponentInChildren<EnemySpawner>();
                }
            }
            if (spawner == null)
            {
                throw new InvalidOperationException("WaitForCombatEnd event must be child of an EnemySpawner.");
            }

            while (spawner.Alive)
            {
                // Polls every 0.15 s normally; when a frame already takes that long, checks every
                // frame instead.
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
            // Stops the polling so the coroutine does not touch a destroyed spawner.
            if (Running)
			{
                StopAllCoroutines();
            }
        }
    }
}
