using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuavoVio;
using SimpleRx;
using SimpleRx.Subjects;
using UnityEngine;

namespace GameFlow {

    /// <summary>
    /// Builds a cubic level from room prefabs on the grid of Level_Controller.rooms, filling
    /// Level_Controller.roomList. Each room after the first is joined to a free door of a placed
    /// room: the new room is turned so one of its doors faces that door from the next cell, and it
    /// must fit in free cells; a corridor joins the two doors. From the first room a main section
    /// grows door after door until a boss room (RoomKind.Boss) stands at least MinBossDistance
    /// doors away; then up to MaxSections - 1 side sections branch off until the rooms count
    /// MaxRooms. Doors marked forceRoom are then given a room, and every door left free is
    /// blocked. The layout is built at once inside GenerateLevel, so with UnityEngine.Random seeded
    /// the same level comes out; the result is reported one frame later.
    /// </summary>
    public class LevelGenerator : MonoBehaviour {

        public class LevelConfiguration {
            public LevelConfiguration(int minBossDistance, int cellSize, int maxAttempts, GameObject firstRoom,
                                      int levelDifficulty, int difficultyPerRoom, int maxRooms, int maxSections) {
                MinBossDistance = minBossDistance;
                CellSize = cellSize;
                MaxAttempts = maxAttempts;
                FirstRoom = firstRoom;
                LevelDifficulty = levelDifficulty;
                DifficultyPerRoom = difficultyPerRoom;
                MaxRooms = maxRooms;
                MaxSections = maxSections;
            }

            /// <summary>
            /// Doors between the first room and the boss room, at least.
            /// </summary>
            public int MinBossDistance { get; private set; }
            /// <summary>
            /// World units per grid cell, on every axis.
            /// </summary>
            public int CellSize { get; private set; }
            /// <summary>
            /// Free doors tried, at most, before the level counts as failed.
            /// </summary>
            public int MaxAttempts { get; private set; }
            public GameObject FirstRoom { get; private set; }
            /// <summary>
            /// Danger of the first room; each door further away adds DifficultyPerRoom.
            /// </summary>
            public int LevelDifficulty { get; private set; }
            public int DifficultyPerRoom { get; private set; }
            /// <summary>
            /// Side sections stop once the rooms' RoomCount adds up to this.
            /// </summary>
            public int MaxRooms { get; private set; }
            public int MaxSections { get; private set; }
        }

        private readonly Subject<Room_Controller> onLevelGenerated = new Subject<Room_Controller>();
        private readonly Subject<LevelConfiguration> onLevelFailed = new Subject<LevelConfiguration>();

        private LevelConfiguration configuration;
        private int attempts;
        private int roomCount;
        private readonly Dictionary<Room_Controller, GameObject> prefabs = new Dictionary<Room_Controller, GameObject>();
        private readonly Dictionary<Room_Controller, int> distances = new Dictionary<Room_Controller, int>();
        /// <summary>
        /// Free doors where no room fitted; the grid only fills up, so they are not tried again.
        /// </summary>
        private readonly HashSet<Door_Controller> deadDoors = new HashSet<Door_Controller>();

        public IObservable<Room_Controller> OnLevelGenerated {
            get { return onLevelGenerated; }
        }

        public IObservable<LevelConfiguration> OnLevelFailed {
            get { return onLevelFailed; }
        }

        public void GenerateLevel(LevelConfiguration configuration) {
            Room_Controller startRoom = Build(configuration);
            StartCoroutine(Report(configuration, startRoom));
        }

        private IEnumerator Report(LevelConfiguration configuration, Room_Controller startRoom) {
            yield return null;
            if (startRoom != null) {
                onLevelGenerated.OnNext(startRoom);
            } else {
                onLevelFailed.OnNext(configuration);
            }
        }

        /// <summary>
        /// A level of the one given room: it is configured, its spawners set up, its doors blocked,
        /// and it becomes the current room.
        /// </summary>
        public void GenerateTestLevel(Room_Controller testRoom, int difficulty) {
            testRoom.Configure(difficulty);
            testRoom.SetUpSpawners();
            foreach (Door_Controller door in testRoom.doors) {
                if (!door.IsConnected) {
                    door.SetBlocked();
                }
            }
            Level_Controller.CurrentRoom = testRoom;
        }

        /// <summary>
        /// The first room, or null when the level failed; the rooms placed so far stay in
        /// Level_Controller.roomList either way.
        /// </summary>
        private Room_Controller Build(LevelConfiguration configuration) {
            this.configuration = configuration;
            attempts = 0;
            roomCount = 0;
            prefabs.Clear();
            distances.Clear();
            deadDoors.Clear();

            SquareRoom_Controller startRoom = AddRoom(configuration.FirstRoom, (0, 0, 0), SquareRoom_Controller.Room_Rotation.Y0, 0);

            // Main section. A dead end goes back to the farthest room that still has a free door.
            SquareRoom_Controller end = startRoom;
            SquareRoom_Controller boss = null;
            while (boss == null && end != null && attempts < configuration.MaxAttempts) {
                if (distances[end] + 1 >= configuration.MinBossDistance) {
                    boss = Grow(end, true);
                }
                if (boss == null) {
                    end = Grow(end, false) ?? FreeRooms().OrderByDescending(room => distances[room]).FirstOrDefault();
                }
            }
            if (boss == null) {
                Debug.LogWarning("No boss room could be placed");
                return null;
            }

            // Side sections share out the rooms left; e.g. 10 rooms left for 3 sections give 4, 3
            // and 3.
            for (int section = 1; section < configuration.MaxSections && roomCount < configuration.MaxRooms; section++) {
                int sectionsLeft = configuration.MaxSections - section;
                int goal = roomCount + (configuration.MaxRooms - roomCount + sectionsLeft - 1) / sectionsLeft;
                List<SquareRoom_Controller> free = FreeRooms().ToList();
                SquareRoom_Controller branch = free.Count > 0 ? free[Random.Range(0, free.Count)] : null;
                while (branch != null && roomCount < goal && attempts < configuration.MaxAttempts) {
                    branch = Grow(branch, false);
                }
            }

            // Forced doors, including those of the rooms they bring.
            bool progress = true;
            while (progress && attempts < configuration.MaxAttempts) {
                progress = false;
                foreach (SquareDoor_Controller door in FreeDoors(Level_Controller.roomList).Where(d => d.forceRoom).ToList()) {
                    attempts++;
                    if (TryDoor(door, false) != null) {
                        progress = true;
                    } else {
                        deadDoors.Add(door);
                    }
                }
            }

            foreach (Room_Controller room in Level_Controller.roomList) {
                foreach (Door_Controller door in room.doors) {
                    if (!door.IsConnected) {
                        if (door.forceRoom) {
                            Debug.LogWarning("No room fitted forced door " + door.name + " of " + room.name, door);
                            return null;
                        }
                        door.SetBlocked();
                    }
                }
            }

            Debug.Log("Level built with " + Level_Controller.roomList.Count + " rooms after " + attempts + " attempts");
            return startRoom;
        }

        /// <summary>
        /// Joins a new room to one of the room's free doors, tried in random order, and returns
        /// it; null when none takes one.
        /// </summary>
        private SquareRoom_Controller Grow(SquareRoom_Controller from, bool boss) {
            List<SquareDoor_Controller> doors = FreeDoors(new Room_Controller[] { from }).ToList();
            while (doors.Count > 0 && attempts < configuration.MaxAttempts) {
                int index = Random.Range(0, doors.Count);
                SquareDoor_Controller door = doors[index];
                doors.RemoveAt(index);
                attempts++;
                SquareRoom_Controller room = TryDoor(door, boss);
                if (room != null) {
                    return room;
                }
                // A door that took no boss may still take another room.
                if (!boss) {
                    deadDoors.Add(door);
                }
            }
            return null;
        }

        /// <summary>
        /// Places a room from the door's PossibleRooms, picked by Spawn_Probability, in the cell
        /// the door leads into, and joins it; null when none fits.
        /// </summary>
        private SquareRoom_Controller TryDoor(SquareDoor_Controller door, bool boss) {
            var target = door.Target;
            if (!Level_Controller.rooms.IsFree(new[] { target })) {
                return null;
            }
            var back = SquareDoor_Controller.Opposite(door.Facing);

            List<GameObject> candidates = (from possible in door.PossibleRooms
                                           let prefab = Prefab(possible)
                                           where prefab != null && prefab.GetComponent<SquareRoom_Controller>() != null
                                           && (prefab.GetComponent<Room_Controller>().Kind == RoomKind.Boss) == boss
                                           && Allowed(door.room, prefab)
                                           select prefab).Distinct().ToList();
            while (candidates.Count > 0) {
                GameObject prefab = RandomSelector.CreateFloatSelector(candidates, c => c.GetComponent<Room_Controller>().Spawn_Probability).Select();
                if (prefab == null) {
                    return null;
                }
                candidates.Remove(prefab);
                SquareRoom_Controller prefabRoom = prefab.GetComponent<SquareRoom_Controller>();

                // Every way to stand it: a turn, and one of its doors facing back from the target.
                var fits = new List<(SquareRoom_Controller.Room_Rotation rotation, int door, (int x, int y, int z) origin)>();
                for (int r = 0; r < 4; r++) {
                    var rotation = (SquareRoom_Controller.Room_Rotation)r;
                    for (int i = 0; i < prefabRoom.doors.Length; i++) {
                        SquareDoor_Controller prefabDoor = prefabRoom.doors[i] as SquareDoor_Controller;
                        if (prefabDoor != null && prefabDoor.GetFacing(rotation) == back) {
                            var offset = prefabDoor.GetOffset(rotation);
                            var origin = (target.x - offset.x, target.y - offset.y, target.z - offset.z);
                            if (Fits(prefabRoom, origin, rotation, prefabDoor)) {
                                fits.Add((rotation, i, origin));
                            }
                        }
                    }
                }
                if (fits.Count == 0) {
                    continue;
                }
                var fit = fits[Random.Range(0, fits.Count)];
                Corridor_Controller corridorPrefab = SelectCorridor(door, prefabRoom.doors[fit.door]);
                if (corridorPrefab == null) {
                    continue;
                }

                SquareRoom_Controller room = AddRoom(prefab, fit.origin, fit.rotation, distances[door.room] + 1);
                Corridor_Controller corridor = Instantiate(corridorPrefab.gameObject).GetComponent<Corridor_Controller>();
                // Rooms switch their corridors on as they are activated.
                corridor.gameObject.SetActive(false);
                door.ConnectTo(room.doors[fit.door], corridor);
                return room;
            }
            return null;
        }

        /// <summary>
        /// The room's cells are free, and so is the cell each of its forced doors but the joined one
        /// (entry) leads into.
        /// </summary>
        private bool Fits(SquareRoom_Controller prefabRoom, (int x, int y, int z) origin, SquareRoom_Controller.Room_Rotation rotation, Door_Controller entry) {
            var cells = prefabRoom.GetCells(origin.x, origin.y, origin.z, rotation).ToList();
            if (!Level_Controller.rooms.IsFree(cells)) {
                return false;
            }
            foreach (Door_Controller d in prefabRoom.doors) {
                SquareDoor_Controller forced = d as SquareDoor_Controller;
                if (forced != null && forced.forceRoom && forced != entry) {
                    var offset = forced.GetOffset(rotation);
                    var step = SquareDoor_Controller.Step(forced.GetFacing(rotation));
                    var ahead = (origin.x + offset.x + step.x, origin.y + offset.y, origin.z + offset.z + step.z);
                    if (cells.Contains(ahead) || !Level_Controller.rooms.IsFree(new[] { ahead })) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Hallways both doors accept, else those of the placed door; picked by spawn_Probability.
        /// </summary>
        private Corridor_Controller SelectCorridor(Door_Controller door, Door_Controller otherDoor) {
            GameObject[] hallways = door.GetOverlappingHallways(otherDoor.GetHallways());
            if (hallways.Length == 0) {
                hallways = door.GetHallways();
            }
            var corridors = from hallway in hallways
                            where hallway != null && hallway.GetComponent<Corridor_Controller>() != null
                            select hallway.GetComponent<Corridor_Controller>();
            return RandomSelector.CreateFloatSelector(corridors, c => c.spawn_Probability).Select();
        }

        /// <summary>
        /// Neither room lists the other in neverConnectTo, and a unique room is not in the level
        /// yet (by UniqueID, or by prefab when it has none).
        /// </summary>
        private bool Allowed(Room_Controller from, GameObject prefab) {
            Room_Controller prefabRoom = prefab.GetComponent<Room_Controller>();
            if (from.neverConnectTo != null && from.neverConnectTo.Any(g => Prefab(g) == prefab)) {
                return false;
            }
            if (prefabRoom.neverConnectTo != null && prefabRoom.neverConnectTo.Any(g => Prefab(g) == prefabs[from])) {
                return false;
            }
            if (prefabRoom.Unique) {
                foreach (Room_Controller placed in Level_Controller.roomList) {
                    if (prefabs[placed] == prefab || (prefabRoom.UniqueID != string.Empty && placed.UniqueID == prefabRoom.UniqueID)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A placed room's copy of a prefab reference points at the room itself (Instantiate does
        /// that to references inside the copied object), so a room stands for its own prefab.
        /// </summary>
        private GameObject Prefab(GameObject possible) {
            if (possible == null) {
                return null;
            }
            Room_Controller room = possible.GetComponent<Room_Controller>();
            GameObject prefab;
            return room != null && prefabs.TryGetValue(room, out prefab) ? prefab : possible;
        }

        private SquareRoom_Controller AddRoom(GameObject prefab, (int x, int y, int z) cell, SquareRoom_Controller.Room_Rotation rotation, int distance) {
            SquareRoom_Controller room = Instantiate(prefab).GetComponent<SquareRoom_Controller>();
            room.gameObject.name = string.Format("{0:00}_{1}", Level_Controller.roomList.Count, prefab.name);
            room.Locate(cell.x, cell.y, cell.z, rotation, configuration.CellSize);
            Level_Controller.rooms.Add(room);
            Level_Controller.roomList.Add(room);
            prefabs[room] = prefab;
            distances[room] = distance;
            roomCount += room.RoomCount;
            room.Configure(configuration.LevelDifficulty + distance * configuration.DifficultyPerRoom);
            return room;
        }

        /// <summary>
        /// Placed rooms, boss rooms aside, with a door still worth trying.
        /// </summary>
        private IEnumerable<SquareRoom_Controller> FreeRooms() {
            return from Room_Controller room in Level_Controller.roomList
                   where room.Kind != RoomKind.Boss && FreeDoors(new[] { room }).Any()
                   select (SquareRoom_Controller)room;
        }

        private IEnumerable<SquareDoor_Controller> FreeDoors(IEnumerable<Room_Controller> rooms) {
            return from room in rooms
                   from Door_Controller door in room.doors
                   where door is SquareDoor_Controller && !door.IsConnected && !deadDoors.Contains(door)
                   select (SquareDoor_Controller)door;
        }
    }
}
