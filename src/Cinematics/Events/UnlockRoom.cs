using System;
using static CombatSystem;
using Sequences;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    ///     Sequencer event attachable to steps of a <see cref="Sequencer"/>, which unlocks all
    ///     the doors of the room designated by the <see cref="EnemySpawner"/> that contains it.
    /// </summary>
    /// <remarks>
    ///     To add this behaviour to a sequencer step, add an empty game object as child of the step, then
    ///     add this component to the game object.
    /// </remarks>
    [AddComponentMenu("Heart&Slash/Takes/Event: Unlock room")]
    public class UnlockRoom : EventBehaviour
    {
        public override bool RunIfSkipping
        {
            get { return true; }
        }

        public override void Run()
        {
            // A spawner ancestor takes precedence over a room ancestor; its target room is
            // unlocked.
            var spawner = this.GetComponentInAncestor<EnemySpawner>();
            Room_Controller room = null;
            if (spawner != null)
            {
                room = spawner.roomThisSpawnsTo;
            }
            else
            {
                room = this.GetComponentInAncestor<Room_Controller>();
                if (room == null)
                {
                    throw new InvalidOperationException("UnlockRoom event must be child of an EnemySpawner or a Room_Controller.");
                }
            }
            // Assumes every connected door has a corridor; a null corridor throws here.
            foreach (Door_Controller door in room.ConnectedDoors)
            {
                door.corridor.Locked = false;
            }
        }
    }
}
