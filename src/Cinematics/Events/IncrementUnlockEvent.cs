using System;
using Sequences;

using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Event that is activated when we wish to pass an unlock event to the Unlocks system.  This allow trigger volumes to be used as one
    /// off triggers against the unlock system.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Takes/Event: Increment a specific unlock")]
    public class IncrementUnlockEvent : EventBehaviour
    {
        /// <summary>
        /// The name of the unlock which we want to increment.
        /// </summary>
        [SerializeField]
        string unlockname = String.Empty;

        /// <summary>
        /// Flag to specify whether or not we want the unlock to be stored in player prefs&mdash;the default option for the system&mdash;or whether
        /// we want to have the unlock stored locally, e.g. so that it resets if the game is restarted.
        /// </summary>
        [SerializeField]
        bool persistent = true;

        /// <inheritDoc />
        public override bool RunIfSkipping { get { return true; } }

        /// <inheritDoc />
        public override void Run()
        {
            // An empty name is passed through unchanged; persistent false keeps the count only for
            // this session.
            GameFlow.Unlocks.Unlock_System.IncrementUnlock(unlockname, persistent);
        }
    }
}
