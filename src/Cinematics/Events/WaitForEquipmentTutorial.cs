using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has equiped a weapon using the weapon menu.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Equipment Menu")]
    public class WaitForEquipmentTutorial : FixedTimeEventBehaviour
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
            // Without a menu controller the step cannot be completed, so it cancels rather than
            // waiting forever.
            var controller = FindObjectOfType<MenuController>();
            if (!controller)
            {
                Complete(TerminationState.Cancelled);
                yield break;
            }

            while (true)
            {
                // Only counts the start button pressed while no menu is open, meaning the press
                // opened the menu.
                if (controller.CurrentMenu == null && GameInput.WasPressed(InputButton.MenuStart))
                {
                    break;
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
