/*
 * Activates every object in toActivate when the step runs, waits one frame, then reports success.
 * Skipping adds no extra work.
 */
using Sequences;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Sequence/Event: activate game objects")]
    public class ActivateGameObjects : TimedEventBehaviour
    {
        [SerializeField]
        private GameObject[] toActivate;

        public override bool RunIfSkipping
        {
            get
            {
                return true;
            }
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
            for (int i = 0; i < toActivate.Length; i++)
            {
                toActivate[i].SetActive(true);
            }
            // Success is reported a frame after activation rather than in the same frame.
            yield return null;
            Complete(TerminationState.Success);
        }

        private void OnDestroy()
        {
            // Stops the pending coroutine only while the step is still running.
            if (Running)
            {
                StopAllCoroutines();
            }
        }
    }
}
