using System.Collections;
using static CombatSystem;
using QuavoVio.Extensions;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which waits until
    ///     the given enemy is dead or something has been scrapped.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Sequence/Event: Quest 7 wait")]
    public class WaitForScrapOrDeath : TimedEventBehaviour
    {

        public Enemy_CharacterController slash;

        /// <summary>
        /// Static, so shared by all instances; only one such step should be active at a time.
        /// </summary>
        private static bool oneScrapped = false;
        private static bool canScrap = false;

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
            // Ends when slash is destroyed, dies, or any positive scrap happens while enabled.
            while (slash != null && slash.currentHealth > 0 && !oneScrapped)
            {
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
            // Cancelled rather than left running when destroyed mid-wait.
            if (Running)
            {
                StopAllCoroutines();
                Complete(TerminationState.Cancelled);
            }
        }

        /// <summary>
        /// Scrapping only counts while a step is enabled; the flag resets on each enable and
        /// disable.
        /// </summary>
        void OnEnable ()
        {
            oneScrapped = false;
            canScrap = true;
        }
        void OnDisable ()
        {
            oneScrapped = false;
            canScrap = false;
        }
        /// <summary>
        /// Zero or negative amounts are ignored; the amount is forwarded only when it counts.
        /// </summary>
        public static void Scrapped (int amount)
        {
            if (amount > 0 && canScrap)
            {
                oneScrapped = true;
                SlashScrapper.Scrapped (amount);
            }
        }
    }
}
