/*
 * Holds a module's rooms in a grid of three angular columns by any number of rows. It keeps that
 * grid, the room objects and their corridors in step as the module turns, and links facing doors
 * with randomly chosen corridors. BuildModule instantiates a prefab and calls Populate on it.
 * ConnectModule stacks another module on a free door of TopRoom, turning the upper module one
 * column at a time until its base door lines up. ModuleEntered and TopRoomEntered, which handle
 * BaseRoom and TopRoom visits, raise OnEntered and ModuleFinished.
 */
using QuavoVio;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameFlow.Level3
{
    /// <summary>
    /// Implements a set of radial rooms stacked in a circular fashion.
    /// </summary>
    public partial class SpaceModule_Controller : MonoBehaviour
    {
        /// <summary>
        /// Occupancy grid where each row is a three-slot array indexed by column. A room taller
        /// than one row fills the same column in each row it spans, so one room reference can
        /// appear in several slots.
        /// </summary>
        private class RoomStacks
        {
            private List<RadialRoom_Controller[]> stacks = new List<RadialRoom_Controller[]>();

            public int Height
            {
                get { return stacks.Count; }
            }

            /// <summary>
            /// Grows the grid until the room's top row exists, then writes the room into its column
            /// for each row it spans. For a room at column 1, row 2, height 2, rows are added until
            /// there are four, and slots [2][1] and [3][1] are filled. A taken slot logs an error
            /// and is skipped, while the room's other rows are still written.
            /// </summary>
            public void AddRoom(RadialRoom_Controller room)
            {
                // Add rows if there are no free spaces for this room
                while (room.Position.Y + room.Height > Height)
                {
                    stacks.Add(new RadialRoom_Controller[3]);
                }

                for (int i = 0; i < room.Height; i++)
                {
                    var posOfSect = new RadialPosition(room.Position.X, i + room.Position.Y);
                    if (IsTaken(posOfSect))
                    {
                        Debug.LogError("Trying to place room in a taken position", room.gameObject);
                    }
                    else
                    {
                        stacks[posOfSect.Y][posOfSect.X] = room;
                    }
                }
                Debug.Log("Added room at " + room.Position + ": " + room, room);
            }

            /// <summary>
            /// Rows above the grid count as free.
            /// </summary>
            public bool IsTaken(RadialPosition pos)
            {
                if (pos.Y >= Height)
                {
                    return false;
                }

                // Row 0 counts as taken in every column once any of its three slots holds a room,
                // so AddRoom accepts only one room in the base row.
                if (pos.Y == 0)
                {
                    return stacks[0][0] != null || stacks[0][1] != null || stacks[0][2] != null;
                }

                return stacks[pos.Y][pos.X] != null;
            }

            /// <summary>
            /// Checks toClear + 1 rows starting at pos. For example, toClear 2 at row 3 tests rows
            /// 3, 4 and 5 in the same column. Rows past the top count as free.
            /// </summary>
            public bool IsFree(RadialPosition pos, int toClear)
            {
                bool taken = false;
                for (int i = 0; i <= toClear; i++)
                {
                    var checkPos = new RadialPosition(pos.X, pos.Y + i);
                    if (IsTaken(checkPos))
                    {
                        taken = true;
                    }
                }

                return !taken;
            }

            /// <summary>
            /// Returns null with a warning above the grid. Inside the grid an empty slot also
            /// yields null. X indexes the row array directly, so it must be 0 to 2.
            /// </summary>
            public RadialRoom_Controller GetRoomAt(RadialPosition pos)
            {
                if (pos.Y >= Height)
                {
                    Debug.LogWarning("Requested position " + pos + " is higher than module height " + Height);
                    return null;
                }

                Debug.Log("GetRoomAt(" + pos + ") " + stacks[pos.Y][pos.X]);
                return stacks[pos.Y][pos.X];
            }

            /// <summary>
            /// Shifts every row one slot along the column order, wrapping the last slot to the
            /// front, so [A, B, C] becomes [C, A, B].
            /// </summary>
            public void RotateClockwise()
            {
                // Each one of the stacks of rooms does the rotation.
                for (int i = 0; i < Height; i++)
                {
                    RadialRoom_Controller[] sections = stacks[i];
                    RadialRoom_Controller rightmost = sections[2];
                    sections[2] = sections[1];
                    sections[1] = sections[0];
                    sections[0] = rightmost;
                }
            }

            /// <summary>
            /// Shifts every row the other way, so [A, B, C] becomes [B, C, A], undoing
            /// RotateClockwise.
            /// </summary>
            public void RotateCounterClockwise()
            {
                // Each one of the stacks of rooms does the rotation.
                for (int i = 0; i < Height; i++)
                {
                    RadialRoom_Controller[] sections = stacks[i];
                    RadialRoom_Controller rightMost = sections[0];
                    sections[0] = sections[1];
                    sections[1] = sections[2];
                    sections[2] = rightMost;
                }
            }

            /// <summary>
            /// Counts the free cells from pos upward in its column until a taken cell or the grid
            /// top is met. A taken pos gives 0. The loop relies on Upper advancing Y toward Height
            /// in order to end.
            /// </summary>
            public int GetFreeRoomOver(RadialPosition pos)
            {
                RadialPosition upRoom = new RadialPosition(pos.X, pos.Y);
                while (upRoom.Y < Height && !IsTaken(upRoom))
                {
                    upRoom = upRoom.Upper;
                }

                return upRoom.Y - pos.Y;
            }
        }
        #region Events

        /// <summary>
        /// TopRoomEntered and AllEnemiesDefeated both raise ModuleFinished, and nothing here stops
        /// both from firing.
        /// </summary>
        public event Action<SpaceModule_Controller> ModuleFinished;
        public event Action<SpaceModule_Controller> OnEntered;

        #endregion

        #region Static methods

        /// <summary>
        /// Build a logical instance of this module at the desired place.
        /// </summary>
        /// <param name="modulePrefab">The prefab to instantiate.</param>
        /// <param name="baseDifficulty">The difficulty of this module's base level. All other levels increase in level</param>
        /// <param name="difficultyPerRoom">How much should difficulty increase per stack level</param>
        /// <returns>An initialized instance.</returns>
        public static SpaceModule_Controller BuildModule(SpaceModule_Controller modulePrefab, int baseDifficulty, int difficultyPerRoom)
        {
            // Spawned at the world origin with no rotation before Populate runs on it.
            var module = Instantiate(modulePrefab, Vector3.zero, Quaternion.identity) as SpaceModule_Controller;

            module.Populate(baseDifficulty, difficultyPerRoom);

            return module;
        }
        #endregion

        #region Fields
        #region Inspector

        /// <summary>
        /// How likely is this module to generate in place of another?
        /// </summary>
        [SerializeField]
        private int probability = 1;

        /// <summary>
        /// How many rooms can this module hold.
        /// </summary>
        [SerializeField]
        private int maxRooms = 4;

        [SerializeField]
        private RadialRoom_Controller[] possibleFirst;

        [SerializeField]
        private RadialRoom_Controller[] possibleMids;

        [SerializeField]
        private RadialRoom_Controller[] possibleLast;

        [SerializeField]
        private Corridor_Controller[] possibleConnectors;

        [SerializeField]
        private SpaceModule_Controller[] possibleContinuations;

        #endregion

        /// <summary>
        /// The number of degrees between rooms in the radial layout.
        /// </summary>
        private float DegreesBetweenRooms = 120;

        /// <summary>
        /// The angular offset in degrees of a corridor relative to the room it starts from.
        /// </summary>
        private float ConnectionDegreesDisplacement = 60;

        private bool isCurrentModule;
        private RadialRoom_Controller currentRoom;

        /// <summary>
        /// Must stay in step with the rooms list and the transforms; the Rotate methods turn all
        /// three together.
        /// </summary>
        private RoomStacks roomStacks = new RoomStacks();
        /// <summary>
        /// Kept in creation order. PlaceRoom uses its count as the index prefix in room names.
        /// </summary>
        private List<RadialRoom_Controller> rooms = new List<RadialRoom_Controller>();
        /// <summary>
        /// Tracked so that the Rotate methods can turn corridors with the rooms.
        /// </summary>
        private HashSet<RadialCorridor_Controller> corridors = new HashSet<RadialCorridor_Controller>();

        /// <summary>
        /// Set only after OnEntered has actually reached a subscriber.
        /// </summary>
        private bool alreadyEntered = false;

        #endregion

        #region Properties
        /// <summary>
        /// The probability for this module to spawn
        /// </summary>
        public int Probability
        {
            get { return probability; }
        }

        /// <summary>
        /// Is this module currently in use?
        /// </summary>
        public bool IsCurrentModule { get { return isCurrentModule; } }

        public RadialRoom_Controller CurrentRoom
        {
            get
            {
                // Outside the current module, no room is reported even if currentRoom holds one.
                if (!IsCurrentModule)
                {
                    return null;
                }

                return currentRoom;
            }
        }

        /// <summary>
        /// All the rooms in this module, sorted by creation.
        /// </summary>
        public IEnumerable<RadialRoom_Controller> Rooms
        {
            // Projecting through a query keeps callers from casting back to the list and changing
            // it; the order stays creation order.
            get { return from room in rooms select room; }
        }

        /// <summary>
        /// The bottom-most room in the module.
        /// </summary>
        public RadialRoom_Controller BaseRoom { get; private set; }

        /// <summary>
        /// The top-most room in the module.
        /// </summary>
        public RadialRoom_Controller TopRoom { get; private set; }

        /// <summary>
        /// The radial position currently free highest in the module.
        /// </summary>
        public RadialPosition HighestConnectionPoint
        {
            get
            {
                // Scans rows from the top down and returns the first position CanConnectAt
                // accepts, so a higher row always wins over a lower one.
                for (int i = roomStacks.Height - 1; i >= 0; i--)
                {
                    // Random starting column, so a free slot within a row is not always taken from
                    // column 0. The inner loop tries floor, floor + 1 and floor + 2.
                    int floor = UnityEngine.Random.Range(0, 3);
                    for (int j = floor; j < floor + 3; j++)
                    {
                        var pos = new RadialPosition(j, i);
                        if (CanConnectAt(pos)) {
                            Debug.Log("Found highest free point at " + pos);
                            return pos;
                        }
                    }
                }

                // Reached when no row yields a connectable position, including when the grid is
                // empty.
                throw new InvalidOperationException(string.Format("No available connection point in module. {0} rooms placed. {1} height.",
                                                                  rooms.Count, roomStacks.Height));
            }
        }
        #endregion


        #region Module handling

        /// <summary>
        /// Is the provided position taken by another room?
        /// </summary>
        /// <param name="pos">The position to query.</param>
        /// <returns></returns>
        public bool IsTaken(RadialPosition pos)
        {
            // Row 0 counts as taken in every column once any base room exists, as
            // RoomStacks.IsTaken defines it.
            return roomStacks.IsTaken(pos);
        }

        /// <summary>
        /// Is the provided position free to place another room?
        /// </summary>
        /// <param name="pos">The position to query</param>
        /// <returns></returns>
        public bool IsFree(RadialPosition pos)
        {
            return !IsTaken(pos);
        }

        /// <summary>
        /// Can a room be placed at the provided position so it connects to
        /// one of the module's rooms?
        /// </summary>
        /// <param name="pos">The position to query</param>
        /// <returns></returns>
        public bool CanConnectAt(RadialPosition pos)
        {
            // A position qualifies only if it is empty and has an occupied neighbour on at least
            // one side whose room accepts a connection to it.
            if (roomStacks.IsTaken(pos))
            {
                return false;
            }

            Debug.Log("Can connect at " + pos);
            RadialPosition clockPos = pos.ClockRotation, counterPos = pos.CounterClockRotation;
            Debug.Log("Clock: " + clockPos + " (" + IsFree(clockPos) + ")  CounterClock: " + counterPos + " (" + IsFree(counterPos) + ")");

            // The counterclockwise neighbour is checked first. The && short-circuits, so GetRoomAt
            // runs only for taken neighbours.
            return (roomStacks.IsTaken(counterPos) && roomStacks.GetRoomAt(counterPos).CanConnectTo(pos)) ||
                    (roomStacks.IsTaken(clockPos) && roomStacks.GetRoomAt(clockPos).CanConnectTo(pos));
        }

        /// <summary>
        /// Given a position that would be taken if the room was placed, find a door within an existing room that
        /// connects to you.
        /// </summary>
        /// <param name="pos">The position to search around.</param>
        /// <returns></returns>
        public RadialDoor_Controller GetDoorPointingAt(RadialPosition pos)
        {
            // Mirrors CanConnectAt. The counterclockwise neighbour's door is preferred and the
            // clockwise one is the fallback; null means neither neighbour has a door facing pos.
            RadialPosition counterClockRotation = pos.CounterClockRotation;
            RadialRoom_Controller counterClockRoom;
            RadialDoor_Controller counterClockDoor;
            if (roomStacks.IsTaken(counterClockRotation))
            {
                counterClockRoom = roomStacks.GetRoomAt(counterClockRotation);
                counterClockDoor = counterClockRoom.GetDoorLookingTo(pos);
                if (counterClockDoor != null)
                {
                    return counterClockDoor;
                }
            }

            RadialPosition clockRotation = pos.ClockRotation;
            if (roomStacks.IsTaken(clockRotation))
            {
                RadialRoom_Controller clockRoom = roomStacks.GetRoomAt(clockRotation);
                RadialDoor_Controller clockDoor = clockRoom.GetDoorLookingTo(pos);
                if (clockDoor != null)
                {
                    return clockDoor;
                }
            }

            return null;
        }

        public RadialRoom_Controller GetRoomAt(RadialPosition pos)
        {
            return roomStacks.GetRoomAt(pos);
        }

        public bool IsRoomAt(RadialRoom_Controller room, RadialPosition pos)
        {
            return false;
        }

        public void RotateClockwise()
        {
            // Each room updates its own position and is then turned 120 degrees about the module's
            // up axis. Room data, visuals and the grid below all advance by one column.
            foreach (var room in rooms)
            {
                room.RotateClockwise();
                room.transform.Rotate(transform.up, DegreesBetweenRooms);
            }

            // Corridors have no grid position, so only their transforms turn.
            foreach (var corridor in corridors)
            {
                corridor.transform.Rotate(transform.up, DegreesBetweenRooms);
            }

            roomStacks.RotateClockwise();
        }

        public void RotateCounterClockwise()
        {
            foreach (var room in rooms)
            {
                room.RotateCounterClockwise();
                // Same steps as RotateClockwise with the angle negated, so one call of each
                // returns everything to where it was.
                room.transform.Rotate(transform.up, -DegreesBetweenRooms);
            }

            foreach (var corridor in corridors)
            {
                corridor.transform.Rotate(transform.up, -DegreesBetweenRooms);
            }

            roomStacks.RotateCounterClockwise();
        }

        public SpaceModule_Controller GetRandomContinuation()
        {
            // Null when no continuations are configured or none can be selected, so callers must
            // handle null.
            if (possibleContinuations == null || possibleContinuations.Length == 0)
            {
                return null;
            }

            // Weighted by each candidate module's Probability.
            var select = RandomSelector.CreateIntSelector(possibleContinuations, c => c.Probability);
            if (select.IsEmpty)
            {
                return null;
            }

            return select.Select();
        }

        /// <summary>
        /// Connect and align the provided module with one of its rooms' doors. Then rotate the new module so it's alligned with our top room as sell.
        /// A door on our top room will remain free after using this method so as to continue using this method in the same fashion.
        /// </summary>
        /// <param name="upperModule">The module to connect to the top of this one.</param>
        /// <returns></returns>
        public RadialDoor_Controller ConnectModule(SpaceModule_Controller upperModule)
        {
            // Finds the greatest height among TopRoom's unconnected doors. The value stays -1 when
            // every door is connected.
            int maxDoorHeight = -1;
            foreach (var d in TopRoom.Doors)
            {
                if (d.IsConnected)
                {
                    continue;
                }
                if (d.Height > maxDoorHeight)
                {
                    maxDoorHeight = d.Height;
                }
            }

            if (maxDoorHeight < 0)
            {
                throw new InvalidOperationException("No free doors to connect to new module.");
            }

            // Only doors at that top height are candidates, so the upper module attaches as high
            // as possible.
            var doors = from d in TopRoom.Doors
                        where !d.IsConnected && d.Height == maxDoorHeight
                        select d;

            var doorsArray = doors.ToArray();

            RadialDoor_Controller targetDoor = null;
            RadialDoor_Controller myDoor = null;

            // Tries candidate doors in random order, dropping each one so it is not retried. The
            // loop stops when the upper base room yields a height-0 door facing the opposite way.
            // SingleOrDefault throws if more than one such door exists and gives null if there are
            // none.
            while (doorsArray.Length > 0 && targetDoor == null)
            {
                int index = UnityEngine.Random.Range(0, doorsArray.Length);
                myDoor = doorsArray[index];
                doorsArray = doorsArray.Remove(index);
                // A door looking clockwise must meet one looking counterclockwise, and the
                // reverse.
                RadialDirection desiredDir = myDoor.LookDir == RadialDirection.Clock ? RadialDirection.CounterClock : RadialDirection.Clock;

                targetDoor = upperModule.BaseRoom.Doors.Where(d => d.Height == 0 && d.LookDir == desiredDir).SingleOrDefault();
            }

            if (targetDoor == null)
            {
                Debug.LogError("Invalid doors configuration. Either there are no doors at the base of room, or both look in the same direction.", upperModule.BaseRoom);
                throw new InvalidOperationException("Invalid doors configuration.");
            }

            // The upper module's matching door has to sit in the column next to myDoor, on the
            // side myDoor looks toward.
            var desiredLook = (myDoor.LookDir == RadialDirection.Clock) ? myDoor.Position.ClockRotation : myDoor.Position.CounterClockRotation;

            // Turns the whole upper module one column at a time. With three columns this needs at
            // most two turns, provided the door's Position follows the room's rotation.
            while (targetDoor.Position.X != desiredLook.X)
            {
                upperModule.RotateClockwise();
            }

            // The corridor goes at myDoor's world height, anchored to whichever of the two doors
            // looks clockwise.
            ConnectDoors(myDoor, targetDoor);

            return myDoor;
        }

        private void OnDestroy()
        {
            // Assumes BaseRoom and TopRoom were assigned. Detaching the handlers stops visits from
            // reaching a destroyed module.
            BaseRoom.OnVisited -= ModuleEntered;
            TopRoom.OnVisited -= TopRoomEntered;
        }

        private void ModuleEntered()
        {
            // An entry with no listeners does not use up the single notification, because the flag
            // is set only after a subscriber is called.
            if (!alreadyEntered && OnEntered != null)
            {
                OnEntered(this);
                alreadyEntered = true;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change what reaching the top room means.
        /// </summary>
        protected virtual void TopRoomEntered()
        {
            if (ModuleFinished != null)
            {
                ModuleFinished(this);
            }
        }

        public virtual void AllEnemiesDefeated()
        {
            if (ModuleFinished != null)
            {
                ModuleFinished(this);
            }
        }

        #endregion

        #region Room and corridor placement
        /// <summary>
        /// Generate a new room, placing it so it connects to the provided door.
        /// If no door is provided, the new room is placed at the base of the module.
        /// </summary>
        /// <param name="roomPrefab">The prefab to instantiate</param>
        /// <param name="connectingDoor">The origin of the new room</param>
        /// <returns>An instance of the newly placed room</returns>
        private RadialRoom_Controller PlaceRoom(RadialRoom_Controller roomPrefab, RadialDoor_Controller connectingDoor, int difficulty)
        {
            RadialRoom_Controller room = null;
            RadialPosition roomPos = null;
            // Without a door, the room becomes the base at column 0, row 0, at the module's own
            // position.
            if (connectingDoor == null)
            {
                roomPos = new RadialPosition(0, 0);
                Debug.Log("Placing room without a connected door at " + roomPos);
                room = RadialRoom_Controller.BuildRoom(roomPrefab, roomPos, difficulty);
                room.transform.position = transform.position;
            }
            else
            {
                // Otherwise the room takes the cell the door looks into and the door's world
                // height. Its x and z are set to zero rather than to the module's position.
                roomPos = connectingDoor.LookPosition;
                room = RadialRoom_Controller.BuildRoom(roomPrefab, roomPos, difficulty);
                room.transform.position = new Vector3(0, connectingDoor.transform.position.y, 0);
            }

            // Names are prefixed with the two-digit creation index; the fourth room from a prefab
            // named Lab becomes 03_Lab.
            room.name = string.Format("{0:00}_{1}", rooms.Count, roomPrefab.gameObject.name);
            room.transform.parent = transform;
            // Converts column to angle: column 2 gives 240 degrees, matching the 120-degree steps
            // the Rotate methods use.
            room.transform.rotation = Quaternion.Euler(0, roomPos.X * DegreesBetweenRooms, 0);
            // The room is registered in the grid before the list. AddRoom logs rather than throws
            // on an overlap, so an overlapping room is still kept.
            roomStacks.AddRoom(room);
            rooms.Add(room);

            return room;
        }

        private RadialRoom_Controller GetRandomRoom(IEnumerable<RadialRoom_Controller> possibleRooms, int maxHeight)
        {
            if (possibleRooms == null)
            {
                return null;
            }

            // Only rooms strictly shorter than maxHeight qualify, so maxHeight 3 allows heights 1
            // and 2. The choice is weighted by Spawn_Probability.
            var selector = RandomSelector.CreateFloatSelector(possibleRooms.Where(r => r.Height < maxHeight), r => r.Spawn_Probability);
            if (selector.IsEmpty)
            {
                return null;
            }

            return selector.Select();
        }

        /// <summary>
        /// Using the rooms in this module, finish connecting doors.
        /// </summary>
        private void ConnectDoors()
        {
            // Visits every room and handles each door not yet connected. The door is joined to a
            // door looking back at it from the neighbouring cell, or otherwise blocked.
            foreach (var room in rooms)
            {
                Debug.Log("Connecting doors of room " + room, room.gameObject);
                foreach (var door1 in room.Doors.Where(d => !d.IsConnected))
                {
                    var neighbor = door1.LookPosition;
                    // Null comes back both for empty cells and for cells above the grid; either
                    // case blocks the door.
                    var roomAtDoor = GetRoomAt(neighbor);

                    if (roomAtDoor == null)
                    {
                        door1.SetBlocked();
                        continue;
                    }

                    // The neighbour must have a door looking back at door1's position, or door1 is
                    // blocked.
                    var door2 = roomAtDoor.GetDoorLookingTo(door1.Position);
                    if (door2 == null)
                    {
                        door1.SetBlocked();
                        continue;
                    }

                    ConnectDoors(door1, door2);
                }
            }
        }

        private void ConnectDoors(RadialDoor_Controller door1, RadialDoor_Controller door2)
        {
            // && binds tighter than ||, so each clause pairs one direction of door1 with the
            // opposite direction required of door2.
            if (door1.LookDir == RadialDirection.Clock && door2.LookDir != RadialDirection.CounterClock ||
                    door1.LookDir == RadialDirection.CounterClock && door2.LookDir != RadialDirection.Clock)
            {
                throw new InvalidOperationException("Cannot connect doors which are not facing each other!");
            }

            // Adjacency is checked by column only: door2 must be one column along from door1 in
            // the direction door1 looks.
            if (door1.LookDir == RadialDirection.Clock && door2.Position.X != door1.Position.ClockRotation.X ||
                                door1.LookDir == RadialDirection.CounterClock && door2.Position.X != door1.Position.CounterClockRotation.X)
            {
                throw new InvalidOperationException("Cannot connect doors which are not adjacent!");
            }

            // Anchored at the door that looks clockwise, so PlaceCorridor's 60-degree offset lands
            // between the two columns.
            var corridorPos = door1.LookDir == RadialDirection.Clock ? door1.Position : door2.Position;

            // Prefers hallway types that both rooms list. When they share none, door2's room's
            // list is used alone.
            var candidates = door1.room.possibleHallways.Intersect(door2.room.possibleHallways);

            Corridor_Controller chosenCorridor;
            IEnumerable<Corridor_Controller> actualCandidates;

            if (candidates.Any())
            {
                actualCandidates = from c in candidates select c.GetComponent<Corridor_Controller>();
            }
            else
            {
                actualCandidates = from c in door2.room.possibleHallways select c.GetComponent<Corridor_Controller>();
            }

            // Weighted by spawn_Probability among the Corridor_Controller components of the
            // candidates.
            var corridorSelector = RandomSelector.CreateFloatSelector(actualCandidates, c => c.spawn_Probability);
            chosenCorridor = corridorSelector.Select();

            var corridor = PlaceCorridor(corridorPos, door1.transform.position.y, chosenCorridor);

            door1.ConnectTo(door2, corridor);
        }

        private RadialDoor_Controller GetDoorOverHeight(int height, int toClear)
        {
            var doors = GetDoorsOverHeight(height, toClear);
            Debug.Log("Number of doors over height " + height + " is " + doors.Length);
            // Expects at least one qualifying door and picks uniformly among them.
            return doors[UnityEngine.Random.Range(0, doors.Length)];
        }

        private RadialDoor_Controller[] GetDoorsOverHeight(int height, int toClear)
        {
            // Keeps doors strictly above height that are not yet connected, and whose facing cell
            // and the toClear rows above it are empty.
            var q = from room in rooms
                    from door in room.Doors
                    where door.Position.Y > height && !door.IsConnected && roomStacks.IsFree(door.LookPosition, toClear)
                    select door;

            return q.ToArray();
        }

        private Corridor_Controller PlaceCorridor(RadialPosition leftPos, float worldHeight, Corridor_Controller corridorPrefab)
        {
            if (corridorPrefab == null)
            {
                throw new ArgumentNullException("corridorPrefab");
            }

            // The explicit cast needs the prefab to be a RadialCorridor_Controller; any other type
            // throws.
            var newCorridor = (RadialCorridor_Controller)Instantiate(corridorPrefab);
            // Column to angle plus offset: leftPos column 1 gives 120 + 60 = 180 degrees.
            newCorridor.transform.rotation = Quaternion.Euler(0, leftPos.X * DegreesBetweenRooms + ConnectionDegreesDisplacement, 0);
            // Centred on the module's vertical axis at the given world height.
            newCorridor.transform.position = new Vector3(transform.position.x, worldHeight, transform.position.z);
            newCorridor.transform.parent = transform;
            corridors.Add(newCorridor);

            return newCorridor;
        }
        #endregion
    }
}
