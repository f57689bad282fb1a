using System;
using Cinematics.Events;

using UnityEngine;
using QuavoVio.Extensions;

namespace Cinematics.Events
{
    /// <summary>
    /// Event to open a room.
    /// 
    /// Can either bind to the EnemySpawner target (if there is one) and open the room associated with the spawner or 
    /// can be put into the child hierarchy of a room and open all the doors connected to that room.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Takes/Event: Open room")]
    public class OpenRoom : EventBehaviour
    {
        public override bool RunIfSkipping
        {
            get { return true; }
        }

        public override void Run()
        {
            // Same lookup as LockRoom: a spawner ancestor wins over a room controller ancestor.
            EnemySpawner enemySpawner = this.GetComponentInAncestor<EnemySpawner>();
            Room_Controller target = null;

            if (enemySpawner != null)
            {
                target = enemySpawner.roomThisSpawnsTo;
            }
            else
            {
                target = this.GetComponentInAncestor<Room_Controller>();
                if (target == null)
                {
                    // Thrown when neither ancestor exists, so a misplaced event shows up when it
                    // runs.
                    throw new InvalidOperationException("UnlockRoom event must be child of an EnemySpawner or a Room_Controller.");
                }
            }

            foreach (Door_Controller door in target.ConnectedDoors)
            {
                // Opens every door connected to the room, unlike LockRoom, which only locks
                // corridors.
                door.Open();
            }

        }
    }
}
