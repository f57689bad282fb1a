/*
 * Take event that tells the main audio controller to end combat music, and still runs while the
 * sequence is being skipped.
 */
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Takes/Event: End combat music")]
    public class EndCombatMusic : EventBehaviour
    {
        public override bool RunIfSkipping { get { return true; } }

        public override void Run()
        {
            MainAudioController.EndCombat();
        }
    }
}
