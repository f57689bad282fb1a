using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameFlow.Level3
{
    public partial class SpaceModule_Controller
    {
        /// <summary>
        /// Fills the module: a first room at the base, then middle rooms while fewer than maxRooms
        /// - 1 stand and a free door leads higher than the top room's base, then a last room the
        /// same way. Each new room becomes the top room. Doors that face each other are then joined
        /// by corridors and the others blocked. A room's difficulty is the base one plus
        /// difficultyPerRoom for each level it stands above the base.
        /// </summary>
        private void Populate(int baseDifficulty, int difficultyPerRoom)
        {
            BaseRoom = PlaceRoom(GetRandomRoom(possibleFirst, int.MaxValue), null, baseDifficulty);
            TopRoom = BaseRoom;
            while (rooms.Count < maxRooms - 1 && AddTopRoom(possibleMids, baseDifficulty, difficultyPerRoom))
            {
            }
            AddTopRoom(possibleLast, baseDifficulty, difficultyPerRoom);

            ConnectDoors();

            BaseRoom.OnVisited += ModuleEntered;
            TopRoom.OnVisited += TopRoomEntered;
        }

        /// <summary>
        /// Places a room from the list, picked by Spawn_Probability, at a free door above the top
        /// room's base whose slot has room for its height, with a ground door facing back to it.
        /// False when no room of the list fits anywhere.
        /// </summary>
        private bool AddTopRoom(RadialRoom_Controller[] possibleRooms, int baseDifficulty, int difficultyPerRoom)
        {
            if (possibleRooms == null)
            {
                return false;
            }

            var candidates = possibleRooms.Where(r => r != null).ToList();
            while (candidates.Count > 0)
            {
                var prefab = GetRandomRoom(candidates, int.MaxValue);
                if (prefab == null)
                {
                    return false;
                }
                candidates.Remove(prefab);

                var doors = GetDoorsOverHeight(TopRoom.Position.Y, prefab.Height - 1).ToList();
                while (doors.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, doors.Count);
                    var door = doors[index];
                    doors.RemoveAt(index);

                    RadialDirection back = door.LookDir == RadialDirection.Clock ? RadialDirection.CounterClock : RadialDirection.Clock;
                    if (prefab.Doors.Any(d => d.Height == 0 && d.LookDir == back))
                    {
                        TopRoom = PlaceRoom(prefab, door, baseDifficulty + door.Position.Y * difficultyPerRoom);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Turns on the trigger colliders of the module's rooms and corridors, through which the
        /// player makes a room current.
        /// </summary>
        public void ActivateTriggers()
        {
            SetTriggers(true);
        }

        /// <summary>
        /// Turns them off, e.g. while the module is brought in past the player.
        /// </summary>
        public void DeActivateTriggers()
        {
            SetTriggers(false);
        }

        private void SetTriggers(bool active)
        {
            var owners = rooms.Cast<Component>().Concat(corridors.Cast<Component>());
            foreach (var owner in owners)
            {
                foreach (var trigger in owner.GetComponents<Collider>())
                {
                    if (trigger.isTrigger)
                    {
                        trigger.enabled = active;
                    }
                }
            }
        }
    }
}
