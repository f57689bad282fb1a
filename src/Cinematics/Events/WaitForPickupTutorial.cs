using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has picked up the main weapon, or both side weapons.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Pickup")]
    public class WaitForPickupTutorial : FixedTimeEventBehaviour
    {
        /// <summary>
        /// True waits for the default weapon; false waits for both the left and the right weapon.
        /// </summary>
        public bool main = false;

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
            while (!done)
            {
                // Assume done, then clear it if any required weapon is still missing.
                done = true;
                if (main && !Level_Controller.player.defaultWeapon)
                {
                    done = false;
                }
                else if (!main)
                {
                    if (!Level_Controller.player.leftWeapon || !Level_Controller.player.rightWeapon)
                    {
                        done = false;
                    }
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
