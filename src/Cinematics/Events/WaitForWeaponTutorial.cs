using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has switched to a given weapon position.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Weapon")]
    public class WaitForWeaponTutorial : FixedTimeEventBehaviour
    {
        public Player_CharacterController.Weapon_Places weapon;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        private Coroutine _execution;

        protected override void Execute()
        {
            _execution = StartCoroutine(Execution());
        }

        private IEnumerator Execution()
        {
            // Polls every frame until the weapon position matches; there is no cancel if the
            // player is gone.
            while (Level_Controller.player.CurrentWeaponPosition != weapon)
            {
                yield return null;
            }

            Complete(TerminationState.Success);
        }

        protected override void DoSkip()
        {
            if (_execution != null)
            {
                StopCoroutine(_execution);
                _execution = null;
            }
            Complete(TerminationState.Success);
        }
    }
}
