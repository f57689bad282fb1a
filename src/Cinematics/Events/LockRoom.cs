using System;

using UnityEngine;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
    /// <summary>
    /// The lock room event.
    /// 
    /// Needs target spawner or otherwise this events needs to be a decendent of the corresponding room controller.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Takes/Event: Lock room")]
    public class LockRoom : EventBehaviour
    {
        public override bool RunIfSkipping
        {
            get { return true; }
        }

        public override void Run()
        {
            // A spawner ancestor takes priority over any room controller ancestor.
            EnemySpawner enemySpawner = this.GetComponentInAncestor<EnemySpawner>();
            Room_Controller target = null;

            if (enemySpawner != null)
            {
                // A spawner with no room assigned leaves target null, and the loop below throws.
                target = enemySpawner.roomThisSpawnsTo;
            }
            else
            {
                target = this.GetComponentInAncestor<Room_Controller>();
                if (target == null)
                {
                    // Fails loudly so a misplaced event shows up when it runs instead of silently
                    // locking nothing.
                    throw new InvalidOperationException("LockRoom event must be child of an EnemySpawner or a Room_Controller.");
                }
            }

            // Locks the corridor of every connected door; doors are not closed here.
            foreach(Door_Controller door in target.ConnectedDoors)
            {
                door.corridor.Locked = true;
            }

        }
    }
}
