using Sequences;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Event used in takes to load a level
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Event: LoadLevel")]
    class LoadLevelEvent : FixedTimeEventBehaviour
    {
        public LevelLoader.Level levelToLoad;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        protected override void Execute()
        {
            //for some reason the event gets lost in the bis system
            StartCoroutine(Execution());
        }

        public IEnumerator Execution()
        {
            // Waiting one frame before loading lets the event reach completion listeners; without
            // the delay it was lost.
            yield return null;
            FindObjectOfType<LevelLoader>().LoadLevel(levelToLoad);
            Complete(Sequences.TerminationState.Success);
        }

        protected override void DoSkip()
        {
            // Skipping loads at once, with no frame delay.
            StopAllCoroutines();
            FindObjectOfType<LevelLoader>().LoadLevel(levelToLoad);
            Complete(Sequences.TerminationState.Success);
        }
    }
}
