/*
 * Take event that, when run, skips whatever ISkippable the serialized proxy resolves to, and it
 * also runs while the sequence is skipping.
 */
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Tries to skip something from an event behaviour.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Takes/Event: Skip other event")]
    public class EventSkip : EventBehaviour
    {
        [SerializeField]
        ISkippableProxy skippable;

        ISkippable Skippable
        {
            // Yields null when no proxy is assigned; Run calls Skip on the result directly.
            get { return skippable == null ? null : skippable.Result; }
        }

        public override bool RunIfSkipping { get { return true; } }

        public override void Run()
        {
            Skippable.Skip();
        }
    }
}
