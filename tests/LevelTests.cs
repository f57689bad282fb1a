/*
 * Tests that build whole levels from hand-made room prefabs and check the rooms, doors, corridors
 * and minimap that result. Each test starts from Fresh, which clears the EngineLoop scene and the
 * Level_Controller, FileProvider and Unlock_System statics. The constructor also points
 * persistentDataPath at a per-instance temp folder, which Dispose deletes. StartLevel wires up a
 * level scene, activates it and steps five frames, after which Level_Controller.roomList holds the
 * laid-out rooms. Generate instead drives LevelGenerator directly with a fixed random seed and
 * reports either the start room or the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFlow;
using GameFlow.Equipment;
using GameFlow.Icon;
using GameFlow.Spawners;
using GameFlow.Unlocks;
using SimpleRx;
using UnityEngine;
using VirtualFiles;
using Xunit;
using static Fields;
using Dir = SquareDoor_Controller.Door_Direction;

// Building a level: Level_Controller and LevelGenerator lay room prefabs out on the grid, join them by doors and
// corridors, and the player walks from room to room with the Minimap following.
public class LevelTests : IDisposable
{
    /// <summary>
    /// Size of one grid cell in world units. Builder places doors with it and Generate passes it to
    /// the generator, so the joined-door distance check depends on both using the same value.
    /// </summary>
    const int Cell = 10;
    /// <summary>
    /// The GUID gives each test instance its own save folder, so no two instances share files.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "level-tests-" + Guid.NewGuid().ToString("N"));

    public LevelTests()
    {
        // Set before Fresh, so that any file provider created afterwards works under this folder.
        Application.persistentDataPath = dir;
        Fresh();
    }

    public void Dispose()
    {
        // Runs Fresh again so that statics left by this test's level don't reach the next test.
        Fresh();
        if (Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
    }

    // An empty scene and none of the last level's statics.
    static void Fresh()
    {
        EngineLoop.Reset();
        Level_Controller.player = null;
        Level_Controller._instance = null;
        Level_Controller.roomList = new List<Room_Controller>();
        Level_Controller.rooms.Clear();
        // These three are private statics, so they are reset by name through Set and SetStatic.
        SetStatic(typeof(Level_Controller), "equipmentProvider", null);
        SetStatic(typeof(FileProvider), "instance", null);
        SetStatic(typeof(Unlock_System), "savedValues", null);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each step advances the scene by 0.02 s, so Frames(50) is one simulated second.
            EngineLoop.Step(0.02f);
        }
    }

    static T Prefab<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        // The object is deactivated before AddComponent, so the component's Awake and OnEnable
        // wait until the caller has filled its fields and activates it.
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    // The prefabs a scene would hold: rooms of w x d cells, each door on a face of one of its cells.
    class Builder
    {
        public readonly GameObject corridor = Prefab<Corridor_Controller>("Corridor").gameObject;
        public readonly GameObject miniShape = Prefab<MeshRenderer>("MiniRoom").gameObject;
        /// <summary>
        /// Filled by Rooms and handed to every room as its possibleRooms.
        /// </summary>
        public readonly List<GameObject> possible = new List<GameObject>();

        /// <summary>
        /// Builds an inactive room of w by d cells with empty spawner, marker and icon arrays and
        /// one SquareDoor_Controller per door spec. A spec's force value becomes the door's
        /// forceRoom.
        /// </summary>
        public SquareRoom_Controller Room(string name, RoomKind kind, int w, int d, params (int x, int z, Dir dir, bool force)[] doors)
        {
            var room = Prefab<SquareRoom_Controller>(name);
            Set(room, "width", w);
            Set(room, "depth", d);
            Set(room, "kind", kind);
            Set(room, "partSpawners", new PartSpawnerHub[0]);
            Set(room, "pickupSpawners", new PickupSpawnerHub[0]);
            Set(room, "markers", new Room_Controller.RoomMarker[0]);
            var icons = new RoomIcons();
            Set(icons, "icons", new RoomIcon[0]);
            Set(room, "mapIcons", icons);
            Set(room, "minimapRoom", miniShape);
            room.insertors = new Enemy_Insertor_Room[0];
            room.possibleHallways = new[] { corridor };
            room.main_Lights = new GameObject("Lights").AddComponent<Room_Lights>();
            room.main_Lights.transform.parent = room.transform;
            room.doors = doors.Select((spec, i) =>
            {
                var door = new GameObject("Door" + i).AddComponent<SquareDoor_Controller>();
                door.transform.parent = room.transform;
                var step = SquareDoor_Controller.Step(spec.dir);
                // The door stands at its cell's origin (x*Cell, z*Cell) plus half a cell along the
                // direction's step, on the face to the next cell. With Cell 10, a step of (1,0) on
                // cell (0,1) gives (5, 0, 10).
                door.transform.localPosition = new Vector3(spec.x * Cell + step.x * Cell / 2f, 0, spec.z * Cell + step.z * Cell / 2f);
                // The rotation comes from the enum's integer value: (int)dir*90-90. Value 0 gives
                // -90 degrees and value 1 gives 0 degrees.
                door.transform.localRotation = Quaternion.Euler(0, (int)spec.dir * 90 - 90, 0);
                Set(door, "cell_x", spec.x);
                Set(door, "cell_z", spec.z);
                Set(door, "direction", spec.dir);
                door.forceRoom = spec.force;
                door.room = room;
                door.invalidInsertorsIfBlocked = new Enemy_Insertor_Room[0];
                door.door = new GameObject("Leaf");
                door.door.transform.parent = door.transform;
                door.blocked_Door = new GameObject("Wall");
                door.blocked_Door.transform.parent = door.transform;
                // The cast makes Select yield Door_Controller elements for the doors array.
                return (Door_Controller)door;
            }).ToArray();
            return room;
        }

        // Every room may follow every other: a start room, a hall, a crossing and a 2 x 2 boss room.
        public GameObject Rooms()
        {
            var start = Room("Start", RoomKind.Normal, 1, 1, (0, 0, Dir.North, false), (0, 0, Dir.East, false), (0, 0, Dir.South, false), (0, 0, Dir.West, false));
            possible.Add(Room("Hall", RoomKind.Normal, 1, 2, (0, 0, Dir.South, false), (0, 1, Dir.North, false), (0, 1, Dir.East, false)).gameObject);
            possible.Add(Room("Cross", RoomKind.Normal, 1, 1, (0, 0, Dir.North, false), (0, 0, Dir.East, false), (0, 0, Dir.South, false), (0, 0, Dir.West, false)).gameObject);
            possible.Add(Room("Boss", RoomKind.Boss, 2, 2, (0, 0, Dir.South, false)).gameObject);
            // The start room draws from the same list but isn't in it, so the generator can't
            // place a second start room.
            foreach (var room in possible.Append(start.gameObject))
            {
                room.GetComponent<Room_Controller>().possibleRooms = possible.ToArray();
            }
            return start.gameObject;
        }
    }

    // A level scene: its audio, camera, the player carried over from the last level, the Level_Controller and the
    // Minimap, all waking together as a loaded scene's objects do.
    static Level_Controller StartLevel(int seed)
    {
        var audio = Prefab<MainAudioController>("Audio");
        Set(audio, "config", new GameObject("AudioConfig").AddComponent<AudioConfig>());
        Set(audio, "menuSoundSource", audio.gameObject.AddComponent<AudioSource>());
        Set(audio, "combatSoundSource", audio.gameObject.AddComponent<AudioSource>());
        audio.sourceMainMusic = audio.gameObject.AddComponent<AudioSource>();
        audio.sourcePreLoopMusic = audio.gameObject.AddComponent<AudioSource>();
        audio.sourceCombatMusic = audio.gameObject.AddComponent<AudioSource>();
        // The component is disabled, so its Update doesn't run. Its object is still activated
        // below.
        audio.enabled = false;

        var camera = Prefab<CameraController>("Camera");
        Set(camera, "gameCamera", new GameObject("GameCamera").AddComponent<Camera>());
        camera.colorCorrector = camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ColorCorrectionLookup>();
        camera.tempColorCorrector = camera.colorCorrector;
        camera.enabled = false;

        Level_Controller.player = new GameObject("Player").AddComponent<Player_CharacterController>();
        Level_Controller.player.enabled = false;
        Level_Controller.player.model = new GameObject("Model").transform;
        Level_Controller.player.model.parent = Level_Controller.player.transform;
        Set(Level_Controller.player, "part_default", Prefab<CollectiblePart>("DefaultPart"));
        // With an empty part list, the provider has no equipment to hand out.
        SetStatic(typeof(Level_Controller), "equipmentProvider", EquipmentProviderFactory.BuildProvider(new CollectiblePart[0]));

        var level = Prefab<Level_Controller>("Level");
        level.firstRoom = new Builder().Rooms();
        level.defaultPlayer = Prefab<Player_CharacterController>("DefaultPlayer");
        level.levelPools = new EnemyPool[0];
        level.maxRooms = 12;
        // useSeed with a fixed seed makes the layout repeatable. Layout and
        // WithItsSeedSetTheSameLevelIsBuiltTwice rely on this.
        Set(level, "useSeed", true);
        Set(level, "seed", seed);

        var map = Prefab<Minimap>("Minimap");
        Set(map, "Door", Prefab<MeshRenderer>("MiniDoor").gameObject);
        Set(map, "minimapCamera", new GameObject("MinimapCamera").AddComponent<Camera>());
        Set(map, "compass", new GameObject("Compass").AddComponent<MeshRenderer>().gameObject);
        var holder = new GameObject("Icons").AddComponent<IconsHolder>();
        Set(holder, "alphaCurve", AnimationCurve.Linear(0, 0, 1, 1));
        Set(holder, "scaleCurve", AnimationCurve.Linear(0, 0, 1, 1));
        Set(map, "iconsHolder", holder);
        var icon = new RoomIcon();
        Set(icon, "icon", Prefab<MeshRenderer>("Icon").transform);
        Set(map, "playerIcon", icon);
        Set(map, "pickupIcon", icon);

        // All four objects are activated first and only then stepped, so none of them runs a frame
        // before the others are awake.
        foreach (var go in new Component[] { audio, camera, level, map })
        {
            go.gameObject.SetActive(true);
        }
        // The tests read roomList and CurrentRoom right after these five frames.
        Frames(5);
        return level;
    }

    static Room_Controller Boss
    {
        // Single throws unless exactly one boss room was placed, so every caller also checks that.
        get { return Level_Controller.roomList.Single(r => r.Kind == RoomKind.Boss); }
    }

    [Fact]
    public void TheLevelJoinsItsRoomsByDoorsOnAPathFromTheStartToTheBossRoom()
    {
        var level = StartLevel(7);

        var start = Level_Controller.CurrentRoom;
        Assert.Equal("00_Start", start.name);
        var path = level.GetPath(start, Boss).ToList();
        Assert.True(path.Count >= 4, "the boss room stands at least 4 doors away");
        // GetPath's result doesn't include the start room, so the start is put in front before
        // each consecutive pair is checked for adjacency.
        var steps = new[] { start }.Concat(path).ToList();
        for (int i = 1; i < steps.Count; i++)
        {
            Assert.True(steps[i - 1].IsAdjacentTo(steps[i]));
        }
        // Joined doors meet where the rooms stand, and each pair shares one corridor.
        var joined = Level_Controller.roomList.SelectMany(r => r.doors).Where(d => d.IsConnected).ToList();
        // The 0.01 tolerance allows for floating-point error after rooms are moved and rotated
        // into place.
        Assert.All(joined, d => Assert.True(Vector3.Distance(d.transform.position, d.connectsTo.transform.position) < 0.01f, d.room.name + "/" + d.name));
        Assert.All(joined, d => Assert.Same(d.corridor, d.connectsTo.corridor));
        // In the start room, as in every room it loads, a door that leads nowhere is walled up, and the others keep
        // their door leaf and lose the wall.
        Assert.Contains(start.doors, d => !d.IsConnected);
        // Taken together, these two asserts say that each door keeps exactly one of its leaf and
        // its wall: the leaf if joined, the wall if not.
        Assert.All(start.doors, d => Assert.Equal(d.IsConnected, d.door != null && d.blocked_Door == null));
        Assert.All(start.doors, d => Assert.Equal(!d.IsConnected, d.door == null && d.blocked_Door != null));
    }

    /// <summary>
    /// Rebuilds the level from a clean state and writes each room's name, cell, rotation and the
    /// rooms its doors join ("-" for an unjoined door) into one string, so two builds compare by
    /// string equality.
    /// </summary>
    static string Layout(int seed)
    {
        // Fresh first, so that the previous build's objects and statics are gone before this one
        // starts.
        Fresh();
        StartLevel(seed);
        return string.Join(";", Level_Controller.roomList.Cast<SquareRoom_Controller>().Select(r =>
            r.name + (r.cell_x, r.cell_y, r.cell_z) + r.room_rotation
            + string.Join("", r.doors.Select(d => d.IsConnected ? d.connectsTo.room.name : "-"))));
    }

    [Fact]
    public void WithItsSeedSetTheSameLevelIsBuiltTwice()
    {
        var first = Layout(7);

        Assert.Equal(first, Layout(7));
        // With these prefabs, seeds 7 and 8 must yield different strings.
        Assert.NotEqual(first, Layout(8));
    }

    [Fact]
    public void EnteringARoomMarksItOnTheMinimapCountsItAsVisitedAndOpensItsDoors()
    {
        StartLevel(7);
        var start = Level_Controller.CurrentRoom;
        // Thirty frames of 0.02 s give the start room's joined doors time to open.
        Frames(30);
        Assert.All(start.doors.Where(d => d.IsConnected), d => Assert.True(d.IsOpen));
        var door = start.doors.First(d => d.IsConnected);
        var next = door.connectsTo.room;
        // The neighbour is already active before the player enters it, yet still unvisited.
        Assert.True(next.gameObject.activeSelf);
        Assert.False(next.Visited);
        var onward = next.doors.Where(d => d.IsConnected && d.connectsTo.room != start).ToList();
        Assert.NotEmpty(onward);
        // Doors that lead past the neighbour stay shut until the neighbour becomes current.
        Assert.All(onward, d => Assert.False(d.IsOpen));
        int visited = Unlock_System.GetUnlock("ROOMS_VISITED").unlock_value;

        // Puts the player 4 units past the door toward the neighbour's origin and 1 unit up,
        // inside the neighbour's 10-unit cell.
        Level_Controller.player.transform.position = door.transform.position + (next.transform.position - door.transform.position).normalized * 4f + Vector3.up;
        Frames(50);

        Assert.Same(next, Level_Controller.CurrentRoom);
        Assert.True(next.Visited);
        Assert.Equal(visited + 1, Unlock_System.GetUnlock("ROOMS_VISITED").unlock_value);
        // The current room's minimap shape is white, and a room that has been left turns gray.
        Assert.Equal(Color.white, next.MinimapRoom.GetComponent<Renderer>().material.color);
        Assert.Equal(Color.gray, start.MinimapRoom.GetComponent<Renderer>().material.color);
        Assert.All(onward, d => Assert.True(d.IsOpen && d.connectsTo.room.gameObject.activeSelf));

        // A locked corridor shuts both its doors and keeps them shut while the room is current.
        door.corridor.Locked = true;
        Frames(30);
        Assert.False(door.IsOpen);
        Assert.False(door.connectsTo.IsOpen);
    }

    // LevelGenerator on its own, as Level_Controller drives it: the start room, or the failure, one frame later.
    static (Room_Controller start, bool failed) Generate(GameObject firstRoom, int minBossDistance)
    {
        // Reset here rather than in Fresh, because one test calls Generate several times.
        Level_Controller.roomList = new List<Room_Controller>();
        Level_Controller.rooms.Clear();
        var generator = new GameObject("Generator").AddComponent<LevelGenerator>();
        Room_Controller start = null;
        bool failed = false;
        generator.OnLevelGenerated.Subscribe(new AnonymousObserver<Room_Controller>(r => start = r));
        generator.OnLevelFailed.Subscribe(new AnonymousObserver<LevelGenerator.LevelConfiguration>(c => failed = true));
        // A fixed Unity random seed makes each call try prefabs and doors in the same order.
        UnityEngine.Random.seed = 1;
        // Only firstRoom, minBossDistance and Cell come from the test. The other configuration
        // values are the same for every call.
        generator.GenerateLevel(new LevelGenerator.LevelConfiguration(minBossDistance, Cell, 400, firstRoom, 1, 3, 12, 3));
        // Nothing is reported inside GenerateLevel itself. The result arrives during the next
        // frame.
        Assert.Null(start);
        Frames(1);
        return (start, failed);
    }

    [Fact]
    public void ALevelFailsWhenItsForcedDoorOrItsBossRoomFindsNoPlace()
    {
        // The boss room takes the start's north door; the hall that alone may follow its forced east door would reach
        // into the boss room's cells.
        var b = new Builder();
        var start = b.Room("Start", RoomKind.Normal, 1, 1, (0, 0, Dir.North, false), (0, 0, Dir.East, true));
        // Each door gets its own one-prefab list, so what may follow each door is fixed.
        start.doors[0].possible_Rooms = new[] { b.Room("Boss", RoomKind.Boss, 2, 2, (0, 0, Dir.South, false)).gameObject };
        start.doors[1].possible_Rooms = new[] { b.Room("Hall", RoomKind.Normal, 1, 2, (0, 0, Dir.West, false)).gameObject };

        var result = Generate(start.gameObject, 1);
        Assert.True(result.failed);
        Assert.Null(result.start);

        // Not forced, that door is walled up instead and the level stands.
        start.doors[1].forceRoom = false;
        result = Generate(start.gameObject, 1);
        Assert.False(result.failed);
        Assert.NotNull(result.start);

        // The main section ends in a dead end before a boss room could follow.
        start.doors[0].possible_Rooms = new[] { b.Room("Nook", RoomKind.Normal, 1, 1, (0, 0, Dir.South, false)).gameObject };
        // Same north door, now holding the single-door Nook, with a boss distance of 2.
        result = Generate(start.gameObject, 2);
        Assert.True(result.failed);
    }

    [Fact]
    public void ARoomJoinedThroughItsForcedDoorHasItsRoom()
    {
        // The boss room's one door is forced; the start's door it is joined through gives it its room.
        var b = new Builder();
        var start = b.Room("Start", RoomKind.Normal, 1, 1, (0, 0, Dir.North, false));
        // Here the list is set on the room as possibleRooms, not on one of its doors.
        start.possibleRooms = new[] { b.Room("Boss", RoomKind.Boss, 2, 2, (0, 0, Dir.South, true)).gameObject };

        var result = Generate(start.gameObject, 1);
        Assert.False(result.failed);
        // The start's one door leads to the boss room, so the forced door was honoured.
        Assert.Equal(RoomKind.Boss, result.start.doors[0].connectsTo.room.Kind);
    }
}
