using System.Collections;
using static CombatSystem;
using Sequences;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which keeps the main
    ///     enemy shielded and invulnerable until all the other enemies are dead.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Sequence/Step: wait for no Enemies Around")]
    public class WaitForNoEnemiesAround : TimedEventBehaviour
    {
        public Enemy_CharacterController mainEnemy;
        public Enemy_CharacterController[] otherEnemies;
        public GameObject shield;
        Enemy_Modifier mod;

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
            // The shield is placed and enabled before the main enemy is made invulnerable.
            ActivateShielding();
            mod = mainEnemy.gameObject.AddComponent<Enemy_ForcedInvulnerability_Modifier>();
            mainEnemy.AddModifier(mod);

            // Ends when all other enemies are dead or gone, or when the main enemy is destroyed or
            // dies.
            while (CheckEnemies() && mainEnemy && mainEnemy.currentHealth > 0)
            {
                yield return new WaitForSeconds(0.15f);
            }
            DeActivateShielding();
            Complete(TerminationState.Success);
        }

        private void OnDestroy()
        {
            // Destroying the step cleans up too, which also kills the main enemy if still present.
            StopAllCoroutines();
            DeActivateShielding();
        }

        public void ActivateShielding()
        {
            // Detached from its parent so it stays at the enemy's position; scale starts at zero.
            shield.transform.localScale = Vector3.zero;
            shield.transform.parent = null;
            // Placed 1.65 units up and 0.15 back from the main enemy.
            shield.transform.position = mainEnemy.transform.position + mainEnemy.transform.up * 1.65f
                - mainEnemy.transform.forward * 0.15f;
            shield.SetActive(true);
        }

        private bool CheckEnemies()
        {
            // Destroyed or null entries count as dead.
            foreach (var en in otherEnemies)
            {
                if (en && en.currentHealth > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void DeActivateShielding()
        {
            if (mainEnemy)
            {
                // Ending the shield also kills the main enemy, so this event finishes that enemy
                // outright.
                mainEnemy.currentHealth = 0;
                mainEnemy.SetDeath();
                if (mod)
                {
                    mainEnemy.RemoveModifier(mod);
                }
            }
            if (shield)
            {
                Destroy(shield);
            }
        }
    }
}
