using System;
using System.Collections;
using Sequences;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until
    ///     the a room is empty.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Sequence/Event: Wait for room clean")]
    public class WaitForRoomClean : TimedEventBehaviour
    {
        public Enemy_CharacterController ignore;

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
            var room = this.GetComponentInAncestor<Room_Controller>();
            if (room == null)
            {
                throw new InvalidOperationException("WaitForRoomClean event must be child of a Room_Controller.");
            }

            while (true)
            {
                // Check that all enemies but the ignored one are dead
                var enemies = room.GetComponentsInChildren<Enemy_CharacterController>();
                var alive = false;
                for (int i = 0; i < enemies.Length; i++)
                {
                    // The ignored enemy never keeps the room from counting as clean.
                    if (enemies[i].currentHealth > 0 && enemies[i] != ignore)
                    {
                        alive = true;
                        break;
                    }
                }

                if (alive)
                {
                    // Some enemy survived somewhere; go sleep a bit
                    yield return new WaitForSeconds(.5f);
                }
                else
                {
                    // Done
                    break;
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
