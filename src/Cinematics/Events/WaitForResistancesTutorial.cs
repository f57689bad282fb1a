using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until the player
    ///     has damaged an enemy with a damage type the enemy is weak against.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Wait For Resistances")]
    public class WaitForResistancesTutorial : FixedTimeEventBehaviour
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
            yield return new WaitForSeconds(Duration);
            var done = false;
            var enemy = FindObjectOfType<Enemy_CharacterController>();
            // Starts at full health so any drop below max marks a new hit.
            enemy.currentHealth = enemy.maxHealth;
            while (!done)
            {
                // A hit only counts when the type last damaged is one with a negative resistance,
                // meaning the enemy is weak to it.
                if (enemy.currentHealth < enemy.maxHealth)
                {
                    if (enemy.physicalHitResistance < 0 &&
                        enemy.lastDamagedType == Damage_Type.PHYSICAL)
                    {
                        done = true;
                    }
                    if (enemy.electricalHitResistance < 0 &&
                        enemy.lastDamagedType == Damage_Type.ELECTRICITY)
                    {
                        done = true;
                    }
                    if (enemy.plasmaHitResistance < 0 &&
                        enemy.lastDamagedType == Damage_Type.PLASMA)
                    {
                        done = true;
                    }
                }
                // Restores health each frame so the enemy never dies and each hit is seen as a
                // fresh drop.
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
