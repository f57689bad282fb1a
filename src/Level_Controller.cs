/*
 * Builds and runs one level: it keeps the level's shared state in statics reached through
 * `_instance`, including the room list, current room, player, camera shakes and equipment
 * provider. On Start it clears old state and builds rooms in one of three ways: a cubic layout
 * generated asynchronously by a `LevelGenerator` that reports back through success and failure
 * observables, a radial layout filled in at once from a `SpaceLift` prefab, or a single test room.
 * Once rooms exist, `PostProcessLevel` parks every room, computes room-to-room paths and scatters
 * interest markers on doors that lead toward marked rooms, and then `onLevelGeneratedSubject` is
 * pushed `true`. Each `FixedUpdate` then steps the progressive loader, mirrors the player into
 * `targetPos`, resolves camera shake, counts down hit pauses and moves the current room and
 * lighting as the player crosses corridors. `Clear` must run between levels; `Awake` calls it when
 * an older instance is still registered.
 */
using Multiplatform;
using SimpleRx;
using SimpleRx.Subjects;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Camera_GUI.GUI.HUD;
using GameFlow;
using GameFlow.Equipment;
using GameFlow.Unlocks;
using UnityEngine;
using System.Collections;
using GameFlow.Level3;

public class Level_Controller : MonoBehaviour {
    /// <summary>
    /// These three values are handed to `Combat_Director.Reset` in Start, so editing them
    /// afterwards has no effect until the next Start.
    /// </summary>
    public int maxAggressiveEnemies = 3;
    public float timeBetweenAttacks = 2f;
    public int maxSimultaneousAttacks = 2;

    /// <summary>
    /// `test` only counts when `testRoom` is also set (see `Test`); then Start builds a one-room
    /// level and `FixedUpdate` applies `testRoom`'s lighting on every step.
    /// </summary>
    public bool test;
    public Room_Controller testRoom;

    /// <summary>
    /// With `useSeed` set, `seed` drives `UnityEngine.Random` in either construction model;
    /// otherwise a fresh `System.Random` picks one, and the chosen seed is logged so a layout can
    /// be reproduced.
    /// </summary>
    [SerializeField]
    private bool useSeed;
    [SerializeField]
    private int seed;

    /// <summary>
    /// Replaced by `ResetCubicLevel` (a new empty list), by `OnSpaceLiftLevelGenerated` or by the
    /// test branch of Start; the cubic generator fills it in between.
    /// </summary>
    public static List<Room_Controller> roomList;

    /// <summary>
    /// Chooses both the generator used in Start and the room-switching rule in `FixedUpdate`: Cubic
    /// switches rooms through corridors, Radial lets the current `RadialRoom_Controller`
    /// interpolate.
    /// </summary>
    public enum ConstructionModel
    {
        Cubic,
        Radial
    }

    [SerializeField]
    private ConstructionModel constructionModel;
    /// <summary>
    /// Read only through `XPmod`, which clamps it to at least 1.
    /// </summary>
    [SerializeField]
    private int levelXPMod = 1;

    /// <summary>
    /// Cubic levels pass `firstRoom` to the generator's configuration and null it once generation
    /// succeeds; radial levels instantiate `firstRoom`, or `firstRoomAlternate` when
    /// `SystemConfig.LegacyThirdLevel` is set, and expect a `SpaceLift` component on it.
    /// </summary>
    public GameObject firstRoom;
    public GameObject firstRoomAlternate;
    public Texture fadeOutImage;

    public static GameFlow.RoomsMatrix rooms = new GameFlow.RoomsMatrix();

    /// <summary>
    /// Created in `InitializePlayer` as a child named "PlayerPos"; `FixedUpdate` copies the
    /// player's pose into it only while the player is targetable, so it otherwise keeps the last
    /// targetable pose.
    /// </summary>
    public static Transform targetPos;
  
    private static EquipmentProvider equipmentProvider;

    /// <summary>
    /// Shake strength falls linearly to zero at this distance from the camera; a shake 15 units
    /// away gets factor 1 - 15/30 = 0.5.
    /// </summary>
    float shakeMainDistance = 30f;

    Room_Controller currentRoom;
    /// <summary>
    /// Both accessors dereference `_instance`, so they need `Awake` to have run. The setter first
    /// hides neighbours of the old room that neither are nor border the new room, then marks the
    /// new room current, loads its geometry if needed and shows its neighbours. Last, it
    /// deactivates the old room unless it borders the new one. Assigning null only runs the first
    /// part.
    /// </summary>
    public static Room_Controller CurrentRoom {
        get { return _instance.currentRoom;}
        set {
            Room_Controller previous = _instance.currentRoom;
            Room_Controller curRoom = value;
            _instance.currentRoom = curRoom;
            // Skipped when the same room is assigned again, so the old room's flags are only
            // cleared on a real change.
            if (previous != null && previous != curRoom) {
                previous.Current = false;
                foreach (Door_Controller cDoor in previous.ConnectedDoors) {
                    // Each door changes at most one of its two rooms: its own room is tested
                    // first, and the room it connects to only when that test fails.
                    if (cDoor.room != curRoom && !cDoor.room.IsAdjacentTo(curRoom))
                        cDoor.room.InView = false;
                    else if (cDoor.connectsTo.room != curRoom && !cDoor.connectsTo.room.IsAdjacentTo(curRoom))
                        cDoor.connectsTo.room.InView = false;
                }
            }
            if (curRoom != null) {
                Debug.Log("Configuring current room " + curRoom.gameObject.name, curRoom.gameObject);
                
                curRoom.Current = true; 
                
                // Covers a jump straight into a room whose geometry the progressive loader has not
                // brought in yet.
                if (!curRoom.GeometryLoaded) {
                    Debug.Log("Activating geometry of sudden current room");
                    curRoom.Activate();
                }

                foreach (Door_Controller cDoor in curRoom.ConnectedDoors) {
                    if (cDoor.room != previous && !cDoor.room.IsAdjacentTo(previous))
                        cDoor.room.InView = true;
                    else if (cDoor.connectsTo.room != previous && !cDoor.connectsTo.room.IsAdjacentTo(previous))
                        cDoor.connectsTo.room.InView = true;
                }

                // Neighbours of the new room stay loaded so the player can walk back without a
                // reload; the Unity boolean conversion also treats a destroyed previous room as
                // absent.
                if(previous && previous != curRoom && !previous.IsAdjacentTo(curRoom)){
                    previous.Deactivate();
                    previous.InView = false;
                }
            }
        }
    }

    /// <summary>
    /// A configured value of 0 or below yields 1.
    /// </summary>
    public static int XPmod {
        get {
            return Mathf.Max(1, _instance.levelXPMod);
        }
    }

    /// <summary>
    /// `maxRooms` and `maxSections` go into the cubic `LevelConfiguration`, and `maxSections` also
    /// goes into `SpaceLift.Populate`. `baseDifficulty` is used when
    /// `LevelLoader.startingDangerLevel` is 0 and for the test level.
    /// </summary>
    public int maxRooms = 50;
    [SerializeField]
    private int maxSections = 5;
    public int baseDifficulty = 1;
    public int difficultyPerRoom = 3;

    /// <summary>
    /// Resets level state between levels; it is static, so it works after this object is gone. The
    /// `CurrentRoom` assignment is guarded because its setter reads `_instance`, and `_instance` is
    /// nulled only at the end so that assignment can still run. Unity's `Destroy` defers the room
    /// removal to the end of the frame.
    /// </summary>
    public static void Clear() {
        if (rooms != null) {
            rooms.Clear();
        }

        if (roomList != null) {
            foreach (Room_Controller rc in roomList) {
                if (rc) {
                    Destroy(rc.gameObject);
                }
            }
            roomList.Clear();
        }
        outOfGameplay = true;
        if (_instance) {
            CurrentRoom = null;
        }
        levelCamera = null;
        lastCorridor = null;
        if (activatedRooms != null) {
            activatedRooms.Clear();
        }
        targetPos = null;
        // `cameraShakes` is created in Start, so it is null if no level ever started.
        if (cameraShakes != null) {
            StopShake();
        }

        Player_RespawnPoint.Clear();
        MainAudioController.Clear();
        Combat_Director.Clear();
        OverWorld_Room_Controller.ClearSkies();
        AscendingRespawn.Clear();

        _instance = null;
        SlashQuestController.Slash_StartSequence = null;
        SlashQuestController.Slash_EndSequence = null;
    }

    public static bool outOfGameplay = false;

    /// <summary>
    /// `RespawnPlayer` stamps `realLevelBoundaryTime` with the real time at which a non-lethal
    /// respawn begins.
    /// </summary>
    public static float levelBoundaryTime = 1f;
    public static float realLevelBoundaryTime = 0f;
    public static bool respawing = false;

    public static Vector3 basicGravity = new Vector3(0,1,0);

    public static EquipmentProvider EquipmentProvider
    {
        get { return equipmentProvider; }
        private set { equipmentProvider = value; }
    }

    public static Player_CharacterController player = null;
    public static bool playerDamaged = false;

    public static Camera_GUI.GUI.HUD.HUDFade stageCurtain;

    public static Corridor_Controller lastCorridor = null;
    /// <summary>
    /// Holds rooms activated through `ActivateRoom` and drops them in `DeactivateRoom`;
    /// `CombineMeshes` walks this set. Activations done directly by the `CurrentRoom` setter are
    /// not recorded here.
    /// </summary>
    static HashSet<Room_Controller> activatedRooms = new HashSet<Room_Controller>();

    public static CameraController levelCamera;

    /// <summary>
    /// `PostProcessLevel` creates one `InterestMarker` for each room marker whose type is listed;
    /// the default lists only Boss.
    /// </summary>
    [SerializeField]
    Room_Controller.MarkerType[] interestingRoomTypes = new [] { Room_Controller.MarkerType.Boss };
    private List<InterestMarker> markedRooms = new List<InterestMarker>();

    /// <summary>
    /// Created in Start, so `ShakeCam` and `StopShake` need Start to have run first.
    /// </summary>
    private static List<cameraShake> cameraShakes;

    /// <summary>
    /// Starts at false and is pushed true once one of the generation paths has finished its setup.
    /// </summary>
    private BehaviorSubject<bool> onLevelGeneratedSubject = new BehaviorSubject<bool>(false);

    /// <summary>
    /// Real time at the end of the last `FixedUpdate`; shake and hit-pause countdowns subtract real
    /// elapsed time, so they keep running while game time is warped by the hit pause.
    /// </summary>
    private static float previousTime;

    private bool Test{
        get { return test && testRoom != null; }
    }

    /// <summary>
    /// The loader is stepped every 0.1 s of `Time.time`; the -1 start value makes the first
    /// `FixedUpdate` step at once.
    /// </summary>
    ProgressiveLoader progressiveLoader = new ProgressiveLoader();
    float progressiveLoaderStep = 0.1f;
    float nextProgressiveLoaderStep = -1f;

    public EnemyPool[] levelPools;
    /// <summary>
    /// Set in `Awake` and nulled in `Clear`; every static accessor that reaches instance data goes
    /// through it.
    /// </summary>
    public static Level_Controller _instance;

    /// <summary>
    /// Lets `ChangeRoomsThroughCorridors` apply full room lighting once per room rather than every
    /// step; it is nulled while a corridor blend runs, so stepping back into a room reapplies that
    /// lighting.
    /// </summary>
    Room_Controller previousRoom;

    float hitPauseCounter = 0f;
    /// <summary>
    /// Handle from `TimeWrapper.WarpTime`; disposing it ends the slow-motion hit pause.
    /// </summary>
    System.IDisposable pauseTimeDisposer = null;

    /// <summary>
    /// Used only when a fresh player is built; a player carried over from an earlier level keeps
    /// its parts and XP.
    /// </summary>
    public CollectiblePart[] possiblePlayerParts;
    public int playerPartsToGive;
    public int xpToAdd;
    public Player_CharacterController defaultPlayer;

    /// <summary>
    /// Any previous instance is cleared before this one registers, because `Clear` nulls
    /// `_instance`. The player is set up here, ahead of Start, so generation can place it. A
    /// `MainAudioController` must exist in the scene.
    /// </summary>
    void Awake() {
        if (!Test) {
            respawing = false;
        }
        if (_instance) {
            Clear();
        }
        _instance = this;
        outOfGameplay = true;

        MainAudioController main = FindObjectOfType<MainAudioController>();
        main.Initialize();
        InitializePlayer();
    }

    /// <summary>
    /// Built in `PostProcessLevel` or in the test branch of Start; `GetPath` and `GetDistance` need
    /// it, so they only work after generation.
    /// </summary>
    GameFlow.PathMapping roomPaths;
    LevelGenerator generator;

    /// <summary>
    /// Counts cubic generation retries; Start resets it to 0.
    /// </summary>
    private int attempts;

    public IEnumerable<Room_Controller> GetPath(Room_Controller from, Room_Controller to) {
        return roomPaths.GetPath(from, to);
    }

    public int GetDistance(Room_Controller from, Room_Controller to) {
        return roomPaths.GetDistance(from, to);
    }

    // Use this for initialization
    void Start() {

        // Combat limits and camera shakes are reset before any level is built, so a new level
        // never inherits shakes from an earlier one.
        TimeWrapper.ResetTime();
        Combat_Director.Reset(
            maxAggressiveEnemies,
            timeBetweenAttacks,
            maxSimultaneousAttacks
            );
        cameraShakes = new List<cameraShake>();
        levelCamera = FindObjectOfType<CameraController>();


        if (!Test) {
            int levelDifficulty = LevelLoader.startingDangerLevel;
            // A starting danger level of 0 means none was given, so the inspector's
            // `baseDifficulty` is used.
            if (levelDifficulty == 0) {
                levelDifficulty = baseDifficulty;
            }
            attempts = 0;
            switch (constructionModel)
            {
                // Cubic generation returns before the level exists: `PostProcessLevel` and the
                // generated signal run later in `OnCubicLevelGenerated`. Radial generation
                // finishes inside the call, so both run here.
                case ConstructionModel.Cubic:
                    if (!useSeed) {
                        GenerateCubicLevel(levelDifficulty);
                    }
                    else {
                        GenerateCubicLevel(levelDifficulty, seed);
                    }
                    break;

                case ConstructionModel.Radial:
                    if (!useSeed) {
                        GenerateRadialLevel(levelDifficulty, difficultyPerRoom);
                    }
                    else {
                        GenerateRadialLevel(levelDifficulty, difficultyPerRoom, seed);
                    }
                    PostProcessLevel();
                    onLevelGeneratedSubject.OnNext(true);
                    break;

                default:
                    throw new System.InvalidOperationException("Unknown level construction model '" + constructionModel + "'.");
            }
        }
        else {
            // Test mode wipes any cubic state and lets a temporary generator prepare `testRoom`.
            // It then sets the `currentRoom` field directly, bypassing the setter's visibility and
            // activation logic, and gives path mapping a one-room list.
            ResetCubicLevel();
            generator = new GameObject("Generator").AddComponent<LevelGenerator>();
            generator.GenerateTestLevel(testRoom, baseDifficulty);
            CurrentRoom.CalculatePathFinding(CurrentRoom.gameObject);
            currentRoom = testRoom;
            roomList = new List<Room_Controller>(){ testRoom };
            roomPaths = new PathMapping(roomList);
            Destroy(generator.gameObject);
            generator = null;
            onLevelGeneratedSubject.OnNext(true);
        }
        playerDamaged = false;
    }

    /// <summary>
    /// Every room is first enabled so it can set up its spawners, then all are deactivated and
    /// marked unseen. Re-assigning the current room afterwards reactivates only it and shows its
    /// neighbours. Doors drop their `possible_Rooms` candidates, and paths are computed before
    /// markers are placed, because marker placement walks those paths.
    /// </summary>
    private void PostProcessLevel() {
        foreach (Room_Controller room in roomList) {
            room.gameObject.SetActive (true);
            room.SetUpSpawners ();
        }

        // Set up player
        Room_Controller previousRoom = CurrentRoom;
        // The player starts 2 units above the current room's origin.
        player.transform.position = CurrentRoom.transform.position + Vector3.up * 2;

        foreach (Room_Controller room in roomList) {
            DeactivateRoom(room);
            room.Seen = false;
        }
  
        foreach (Room_Controller room in roomList) {
            foreach (Door_Controller door in room.doors) {
                if (door && door.possible_Rooms != null) {
                    door.possible_Rooms = new GameObject[0];
                }
            }
        }
        roomPaths = new PathMapping(roomList);
        Debug.Log("Calculated paths between rooms");

        // Go through all rooms an flag possible interests
        previousRoom.Current = false;
        CurrentRoom = previousRoom;
        foreach (Room_Controller rc in roomList) {
            foreach (Room_Controller.RoomMarker rm in rc.Markers) {
                if (interestingRoomTypes.Contains(rm.Type))
                    markedRooms.Add(new InterestMarker(rc, rm));
            }
        }

        StringBuilder interestRooms = new StringBuilder();
        foreach (InterestMarker im in markedRooms) {
            interestRooms.Append(im.Room.gameObject.name + System.Environment.NewLine);
        }
        Debug.Log("Interesting rooms: " + interestRooms.ToString());

        // Each interest keeps its own set of rooms that already carry its mark, so spacing is
        // enforced per interest rather than across all interests.
        Dictionary<InterestMarker, HashSet<Room_Controller>> markedPerInterest = new Dictionary<InterestMarker, HashSet<Room_Controller>>();
        foreach (InterestMarker im in markedRooms) {
            markedPerInterest.Add(im, new HashSet<Room_Controller>());
        }

        foreach (InterestMarker im in markedRooms) {
            // Rooms on the route from the start room to the interest are tried first, in route
            // order, so marks near the player's path get spacing priority; the remaining rooms are
            // tried afterwards against the same set.
            List<Room_Controller> path = roomPaths.GetPath(CurrentRoom, im.Room);
            if (path.Count > 0) {
                foreach (Room_Controller room in path) {
                    if (AddMarkToRoom(im, room, markedPerInterest[im])) {
                        markedPerInterest[im].Add(room);
                    }
                }
            }

            // A lazy query evaluated by the next foreach, with a linear `path.Contains` test for
            // each room.
            var notOnPath = from room in roomList
                            where !path.Contains(room)
                            select room;

            foreach (Room_Controller room in notOnPath) {
                if (AddMarkToRoom(im, room, markedPerInterest[im])) {
                    markedPerInterest[im].Add(room);
                }
            }

        }

       
    }

    /// <summary>
    /// A null static `player` means a new run. The scene's default player is used, or any player
    /// found in the scene, and it is replaced by the dog prefab when a `Dog_Controller` is
    /// selected; it then gets its starting parts and XP. Otherwise the surviving player is reused,
    /// the scene's `defaultPlayer` is destroyed (so it must be assigned), and the surviving player
    /// is reparented here.
    /// </summary>
    private void InitializePlayer()
    {
        if (player == null)
        {
            if (defaultPlayer)
            {
                player = defaultPlayer;
            }
            else
            {
                Player_CharacterController p = FindObjectOfType<Player_CharacterController>();
                if (p)
                {
                    player = p;
                }
            }

            if (CharacterLoader.SelectedCharacter != null)
            {
                if(CharacterLoader.SelectedCharacter is Dog_Controller)
                {
                    DestroyImmediate(player.gameObject);
                    player = Instantiate(((Dog_Controller)CharacterLoader.SelectedCharacter).dogCharacterPrefab).GetComponent<Player_CharacterController>();
                }
                player.part_character = CharacterLoader.SelectedCharacter;
            }

            player.Initialize();
            InitializeEquipmentProvider();
            // Each extra part goes to slot `2 - i`, so the first three parts land in slot values
            // 2, 1 and 0.
            for (int i=0;i<playerPartsToGive; i++){
                CollectiblePart initialWeapon = EquipmentProvider.GetExternalEquipment(LevelLoader.lastLevelLoaded, int.MaxValue, possiblePlayerParts);
                player.SetNewPart(initialWeapon, (Player_CharacterController.Weapon_Places)(2-i));
            }
            player.playerXP.AddBuckets(xpToAdd);
        }
        else
        {
            Destroy(defaultPlayer.gameObject);
            player.gameObject.SetActive(true);
            player.transform.parent = transform;
            player.RefreshEquipment();
            InitializeEquipmentProvider();
        }
        
        targetPos = new GameObject("PlayerPos").transform;
        targetPos.parent = this.transform;
    }

    /// <summary>
    /// The first call builds the provider from the character's unlocked equipment. Later calls
    /// rebuild it from what the existing locker still offers, which carries availability across
    /// levels until `ClearEquipment` nulls it.
    /// </summary>
    void InitializeEquipmentProvider()
    {
        if (equipmentProvider == null) {
            EquipmentProvider = EquipmentProviderFactory.BuildProvider(player.CharacterPart.AllowedEquipment.UnlockedEquipment);
        }
        else {
            EquipmentProvider = EquipmentProviderFactory.BuildProvider(EquipmentProvider.GetLocker().GetAllAvailableEquipment());
        }
    }

    /// <summary>
    /// Game time is paused and this component is disabled, which stops Unity from calling
    /// `FixedUpdate` and `LateUpdate` while rooms are half built. The callbacks are subscribed
    /// before `GenerateLevel` runs, and `OnCubicLevelGenerated` re-enables the component.
    /// </summary>
    private void GenerateCubicLevel(int levelDifficulty, int? seed = null)
    {
        int theSeed = (seed.HasValue) ? seed.Value : new System.Random().Next();

        Debug.Log("Creating level " + LevelLoader.lastLevelLoaded + " with seed " + theSeed);

        UnityEngine.Random.seed = theSeed;
        TimeWrapper.Pause();
        ResetCubicLevel();

        generator = new GameObject("Generator").AddComponent<LevelGenerator>();
        generator.OnLevelGenerated.Subscribe(new AnonymousObserver<Room_Controller>(OnCubicLevelGenerated));
        generator.OnLevelFailed.Subscribe(new AnonymousObserver<LevelGenerator.LevelConfiguration>(OnCubicLevelFailed));
        this.enabled = false;
        LevelGenerator.LevelConfiguration configuration = new LevelGenerator.LevelConfiguration(
            4, 10, 400, firstRoom,
            levelDifficulty, difficultyPerRoom, maxRooms, maxSections);
        generator.GenerateLevel(configuration);
    }

    public IObservable<bool> OnLevelGenerated {
        get { return onLevelGeneratedSubject; }
    }

    /// <summary>
    /// `CurrentRoom` is set before positioning, so the start room is current while the layout is
    /// finalised. Every room in the list must be a `SquareRoom_Controller`, or `Cast` throws.
    /// </summary>
    private void OnCubicLevelGenerated(Room_Controller startRoom) {
        CurrentRoom = startRoom;

        if (roomList.Count == 0)
        {
            Debug.LogError("Level generation failed. Aborting execution.");
            Application.Quit();
        }

        foreach (SquareRoom_Controller room in roomList.Cast<SquareRoom_Controller>())
        {
            room.transform.position = new Vector3(room.room_position_x, room.room_position_y, room.room_position_z);
            Vector3 LocalEuler = room.transform.eulerAngles;
            // Only the yaw is replaced and x and z keep their current values; Y90 maps to 270
            // degrees and Y270 to 90, while Y0 and Y180 map directly.
            switch (room.room_rotation)
            {
                case SquareRoom_Controller.Room_Rotation.Y0:
                    {
                        LocalEuler.y = 0;
                        break;
                    }
                case SquareRoom_Controller.Room_Rotation.Y90:
                    {
                        LocalEuler.y = 360 - 90;
                        break;
                    }
                case SquareRoom_Controller.Room_Rotation.Y180:
                    {
                        LocalEuler.y = 180;
                        break;
                    }
                case SquareRoom_Controller.Room_Rotation.Y270:
                    {
                        LocalEuler.y = 90;
                        break;
                    }
            }
            room.transform.eulerAngles = LocalEuler;
            room.ClearConfigurationReferences();
        }

        // The generator and the first-room prefab reference are released before post-processing,
        // and memory is collected once the level is final.
        Destroy(generator.gameObject);
        generator = null;
        firstRoom = null;

        PostProcessLevel();

        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        Platform.Current.ResetTime();
        this.enabled = true;
        onLevelGeneratedSubject.OnNext(true);
    }

    /// <summary>
    /// Outside the editor every failure triggers another try. In the editor, retries stop on the
    /// failure seen with `attempts` at 4 (five failures, four retries); the editor is then paused
    /// and the generator destroyed.
    /// </summary>
    private void OnCubicLevelFailed(LevelGenerator.LevelConfiguration configuration) {
        if (Application.isEditor && attempts > 3) {
            Debug.LogError("Unable to generate a valid level after " + attempts + " attempts");
            Debug.Break();
            Destroy(generator.gameObject);
            generator = null;
            TimeWrapper.ResetTime();
        }
        else {
            ++attempts;
            ResetCubicLevel();

            System.GC.Collect();
            Resources.UnloadUnusedAssets();

            generator.GenerateLevel(configuration);
        }
    }

    /// <summary>
    /// For each corridor, the far door's link is cleared before the corridor is destroyed. When
    /// that door's own room is reached later, its corridor field is then null and it is skipped.
    /// `DestroyImmediate` removes the old rooms before the generator builds new ones.
    /// `EquipmentProvider` must already exist for `ResetEquipment`, which `InitializePlayer` in
    /// `Awake` ensures.
    /// </summary>
    private void ResetCubicLevel() {
        if (roomList != null)
        {
            foreach (Room_Controller rc in roomList)
            {
                // Delete all connections
                foreach (Door_Controller door in rc.doors)
                {
                    if (door.corridor != null)
                    {
                        Corridor_Controller corridor = door.corridor;
                        Door_Controller other = door.connectsTo;
                        other.connectsTo = null;
                        other.corridor = null;
                        DestroyImmediate(corridor.gameObject);
                    }
                }
                // Delete all rooms
                DestroyImmediate(rc.gameObject);
            }
            roomList.Clear();
        }
        CurrentRoom = null;
        rooms.Clear();
        roomList = new List<Room_Controller>();

        ResetEquipment();

        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Runs synchronously: the lift prefab fills itself with sections and rooms, and its rooms and
    /// base room become the level's state before this returns.
    /// </summary>
    private void GenerateRadialLevel(int levelDifficulty, int difficultyPerRoom, int? seed = null) {
        int theSeed = (seed.HasValue) ? seed.Value : new System.Random().Next();

        Debug.Log("Creating level " + LevelLoader.lastLevelLoaded + " with seed " + theSeed);
        UnityEngine.Random.seed = theSeed;

        var firstRoomOriginal = SystemConfig.LegacyThirdLevel ? firstRoomAlternate : firstRoom;
        SpaceLift spaceLift = Instantiate(firstRoomOriginal).GetComponent<SpaceLift>();
        spaceLift.Populate(maxSections, levelDifficulty, difficultyPerRoom);

        OnSpaceLiftLevelGenerated(spaceLift);

    }
    
    /// <summary>
    /// Replaces `roomList` with the lift's rooms and makes the base room current through the
    /// setter, so its activation and neighbour visibility run.
    /// </summary>
    private static void OnSpaceLiftLevelGenerated(GameFlow.Level3.SpaceLift spaceLift) {
        roomList = spaceLift.Rooms.Cast<Room_Controller>().ToList();

        Debug.Log("Rooms created: " + roomList.Aggregate(string.Empty, (acc, r) => acc + r.gameObject.name + " "));

        CurrentRoom = spaceLift.Base.BaseRoom;
        Debug.Log("Current room " + (CurrentRoom != null), CurrentRoom);
    }

    /// <summary>
    /// Only rooms not already destroyed, for example by `Clear`, are destroyed here.
    /// </summary>
    void OnDestroy()
    {
        currentRoom = null;
        foreach (Room_Controller rc in roomList)
        {
            if (rc)
            {
                Destroy(rc.gameObject);
            }
        }
        roomList.Clear();
    }

    /// <summary>
    /// Rejects a room when the path mapping gives no next room toward the interest, or when any
    /// room already marked for it lies within `MinDistance`, inclusive; with `MinDistance` 2, a
    /// marked room 2 away blocks and 3 away allows. Each marker-capable door leading to that next
    /// room then rolls `Probability` on its own, and the result is true if any door got the mark.
    /// </summary>
    bool AddMarkToRoom(InterestMarker mark, Room_Controller room, IEnumerable<Room_Controller> alreadyMarked) {
        Room_Controller nextRoom = roomPaths.GetNextInPath(room, mark.Room);
        if (nextRoom == null)
            return false;

        foreach (Room_Controller already in alreadyMarked) {
            int distance = roomPaths.GetDistance(already, room);
            if (distance <= mark.Marker.MinDistance)
                return false;
        }

        bool hasMark = false;
        foreach (Door_Controller door in room.ConnectedDoors) {
            if (door.HasMarker && door.connectsTo.room == nextRoom) {
                if (UnityEngine.Random.value < mark.Marker.Probability) {
                    hasMark = true;
                    door.AddMarker(mark);
                }
            }
        }

        return hasMark;
    }

    /// <summary>
    /// Iterative depth-first walk over `AdjacentRooms` that returns every room reachable from
    /// `startRoom`, the start included, each once. The `List.Contains` checks make it quadratic in
    /// room count.
    /// </summary>
    private List<Room_Controller> RetrieveRooms(Room_Controller startRoom) {
        Stack<Room_Controller> roomStack = new Stack<Room_Controller>();
        roomStack.Push(startRoom);

        List<Room_Controller> retrievedRooms = new List<Room_Controller>();

        while (roomStack.Count > 0) {
            Room_Controller room = roomStack.Pop();
            if (!retrievedRooms.Contains(room)) {
                retrievedRooms.Add(room);

                foreach (Room_Controller subRoom in room.AdjacentRooms) {
                    if (!retrievedRooms.Contains(subRoom) && !roomStack.Contains(subRoom)) {
                        roomStack.Push(subRoom);
                    }
                }
            }
        }

        return retrievedRooms;
    }

    /// <summary>
    /// Recursive form of the same walk that copies `visited` into a new list on each call. `start`
    /// is not added directly; it appears only when some neighbour lists it as adjacent.
    /// </summary>
    private List<Room_Controller> _RetrieveRooms(Room_Controller start, IEnumerable<Room_Controller> visited) {
        List<Room_Controller> result = new List<Room_Controller>(visited);

        var adjacents = start.AdjacentRooms;

        foreach (Room_Controller room in adjacents) {
            if (!result.Contains(room)) {
                result.Add(room);
                result = _RetrieveRooms(room, result);
            }
        }

        return result;
    }

    private void ActivateAll(Room_Controller room) {
        Stack<Room_Controller> ToActivate = new Stack<Room_Controller>();
        HashSet<Room_Controller> activeActivations = new HashSet<Room_Controller>();

        ToActivate.Push(room);

        while (ToActivate.Count > 0) {
            Room_Controller current = ToActivate.Pop();
            ActivateRoom(current);
            activeActivations.Add(current);
            foreach (Door_Controller door in room.doors) {
                if (door.connectsTo && door.connectsTo != null && !activeActivations.Contains(door.connectsTo.room))
                {
                    ToActivate.Push(door.connectsTo.room);
                }
                else if (door.connectsTo && door.connectsTo != null && activeActivations.Contains(door.connectsTo.room))
                {
                    room.Place(door);
                }
            }
        }
    }

    /// <summary>
    /// The room is activated before it is placed against the door, and the door's pathfinding link
    /// is joined last.
    /// </summary>
    public void LoadRoom(Room_Controller room, Door_Controller connectedDoor) {
        ActivateRoom(room);
        room.Place(connectedDoor);
        connectedDoor.ConnectPathfinding();
    }

    /// <summary>
    /// Nothing changes unless the room itself agrees to unload.
    /// </summary>
    public void UnloadRoom(Room_Controller room, Door_Controller connectedDoor) {
        if (room.Unload()) {
            DeactivateRoom(room);
            connectedDoor.DisconnectPathfinding();
        }
    }

    /// <summary>
    /// `Activate` is called on every call, even for a room already recorded.
    /// </summary>
    private void ActivateRoom(Room_Controller room) {
        room.Activate();
        if (!activatedRooms.Contains(room))
            activatedRooms.Add(room);
    }

    /// <summary>
    /// A room reached through several doors appears once per door.
    /// </summary>
    private List<GameObject> GetAdjacentRooms(Room_Controller room) {
        List<GameObject> ads = new List<GameObject>();

        foreach (Door_Controller door in room.doors) {
            if (door.connectsTo && door.connectsTo != null)
                ads.Add(door.connectsTo.room.gameObject);
        }

        return ads;
    }

    private void DeactivateRoom(Room_Controller room) {
        if (activatedRooms.Contains(room))
            activatedRooms.Remove(room);
        room.Deactivate();
    }

    GameObject combined;

    /// <summary>
    /// Moves every `Batcher` found under the loaded geometry of recorded active rooms into one
    /// shared root and static-batches it. Moved objects are also added to the room's
    /// `loadedGeometry`, collected first because that collection is being enumerated, so the room
    /// still tracks them.
    /// </summary>
    private void CombineMeshes() {
        if (combined == null) {
            combined = new GameObject("CombinedMeshes");
        }

        foreach (Room_Controller room in activatedRooms) {
            List<GameObject> newGeo = new List<GameObject>();
            if (room.loadedGeometry != null) {
                foreach (GameObject go in room.loadedGeometry) {
                    if (go != null) {
                        foreach (Batcher batch in go.GetComponentsInChildren<Batcher>()) {
                            if (batch && batch.transform.parent != combined.transform) {
                                batch.transform.parent = combined.transform;
                                newGeo.Add(batch.gameObject);
                            }
                        }
                    }
                }
            }
            foreach (GameObject go in newGeo) {
                room.loadedGeometry.Add(go);
            }
        }

        StaticBatchingUtility.Combine(combined);
    }

    /// <summary>
    /// Both forward to the progressive loader, which acts on its next throttled `Step` in
    /// `FixedUpdate`.
    /// </summary>
    public void OpenCorridor(Corridor_Controller corridor) {
        progressiveLoader.OpenCorridor(corridor);
    }

    public void CloseCorridor(Corridor_Controller corridor) {
        progressiveLoader.CloseCorridor(corridor);
    }

    private bool testOutOfCinematic = false;

    void FixedUpdate() {
        // In test mode the cinematic HUD is switched out once, on the first step.
        if (!testOutOfCinematic && Test) {
            GUI_HUD.Instance.cinematicHUD.SetCinematicOut();
            testOutOfCinematic = true;
        }

        if (nextProgressiveLoaderStep < Time.time) {
            nextProgressiveLoaderStep = Time.time + progressiveLoaderStep;
            progressiveLoader.Step();
        }

        if (player && !player.untargetable) {
            targetPos.position = player.transform.position;
            targetPos.rotation = player.transform.rotation;
        }

        // Overlapping shakes do not add up: the strongest distance-scaled one wins. For example,
        // intensity 0.2 at 15 units gives 0.1, which ties with 0.1 at the camera. Expired shakes
        // are removed after the loop, since the list cannot change while it is enumerated.
        float shakeAmount = 0f;
        List<cameraShake> toDelete = new List<cameraShake>();
        foreach (cameraShake cs in cameraShakes) {
            if (cs.counter > 0) {
                cs.counter -= Time.realtimeSinceStartup - previousTime;
                if (cs.counter <= 0) {
                    toDelete.Add(cs);
                }
                else {
                    float distanceFactor = Mathf.Max(0f, 1f-Vector3.Distance(CameraController.GameCamera.transform.position, cs.position)/shakeMainDistance);
                    float localAmount = distanceFactor * cs.intensity;
                    if (localAmount > shakeAmount) {
                        shakeAmount = localAmount;
                    }
                }
            }
        }

        if (shakeAmount > 0) {
            CameraController._instance.isShaking = true;
            CameraController._instance.shakeIntensity = shakeAmount;
        }
        else {
            CameraController._instance.isShaking = false;
            CameraController._instance.shakeIntensity = 0f;
        }

        foreach (cameraShake cs in toDelete) {
            if (cameraShakes.Contains(cs)) {
                cameraShakes.Remove(cs);
            }
        }

        // When the countdown runs out, disposing the warp handle restores normal time.
        if (hitPauseCounter > 0) {
            hitPauseCounter -= Time.realtimeSinceStartup - previousTime;
            if (hitPauseCounter <= 0) {
                hitPauseCounter = 0f;
                pauseTimeDisposer.Dispose();
                pauseTimeDisposer = null;
            }
        }

        // Updated after both countdowns so that both use the same real-time delta.
        previousTime = Time.realtimeSinceStartup;

        if (!Test) {
            if (player) {
                if (constructionModel == ConstructionModel.Cubic) 
                    ChangeRoomsThroughCorridors();
                else if (constructionModel == ConstructionModel.Radial)
                    ChangeRoomsDirect();
            }
        }
        else {
            testRoom.SetLights(1);
            RenderSettings.fogColor = testRoom.fogColor;
            CameraController.GameCamera.backgroundColor = testRoom.fogColor;
            RenderSettings.fogDensity = testRoom.fogDensity;
            RenderSettings.ambientLight = testRoom.ambientColor;
            if (testRoom.skybox != null)
                RenderSettings.skybox = testRoom.skybox;
        }
    }

    /// <summary>
    /// Among the current room's corridors, it picks the one with the largest `GetAmmount`, which
    /// must be above 0.001. The corridor's `GetRoom` becomes the current room and its other end the
    /// next one. While a corridor is picked, lighting blends by door amount; for example, 0.25
    /// gives lights of 0.75 and 0.25 and fog 25% of the way to the next room. Otherwise the current
    /// room's full lighting is applied once and its neighbours are darkened.
    /// </summary>
    private void ChangeRoomsThroughCorridors() {
        Room_Controller next = null;
        Room_Controller current = CurrentRoom;
        float minAmount = 0.001f;
        Corridor_Controller corridorToUse = null;
        foreach (Door_Controller door in CurrentRoom.doors) {
            if (door.corridor != null) {
                var localAmount = door.corridor.GetAmmount();
                if (localAmount > minAmount) {
                    minAmount = localAmount;
                    corridorToUse = door.corridor;
                }
            }
        }

        if (corridorToUse != null) {
            current = corridorToUse.GetRoom();
            if (corridorToUse.from.room == current) {
                next = corridorToUse.to.room;
            }
            else {
                next = corridorToUse.from.room;
            }
            lastCorridor = corridorToUse;
        }

        if (!current.Current) {
            corridorToUse.Crossed = true;
            CurrentRoom = current;
        }

        float doorAmount = 0;
        if (corridorToUse) {
            doorAmount = corridorToUse.GetDoorAmmount();
        }

        if (next) {
            this.previousRoom = null;


            current.SetLights(1-doorAmount);
            next.SetLights(doorAmount);
            RenderSettings.fogColor = Color.Lerp(current.fogColor, next.fogColor, doorAmount);
            CameraController.GameCamera.backgroundColor = Color.Lerp(current.fogColor, next.fogColor, doorAmount);
            RenderSettings.fogDensity = Mathf.Lerp(current.fogDensity, next.fogDensity, doorAmount);
            RenderSettings.ambientLight = Color.Lerp(current.ambientColor, next.ambientColor, doorAmount);
            if (current.skybox != null)
                RenderSettings.skybox = current.skybox;
        }
        else if (previousRoom != current) {
            this.previousRoom = current;
            current.SetLights(1);
            RenderSettings.fogColor = current.fogColor;
            CameraController.GameCamera.backgroundColor = current.fogColor;
            RenderSettings.fogDensity = current.fogDensity;
            RenderSettings.ambientLight = current.ambientColor;
            if (current.skybox != null)
                RenderSettings.skybox = current.skybox;
            foreach (var adjacent in current.AdjacentRooms) {
                adjacent.SetLights(0);
            }
        }
    }

    /// <summary>
    /// The current room must be a `RadialRoom_Controller`, or the cast throws.
    /// </summary>
    void ChangeRoomsDirect() {
        ((GameFlow.Level3.RadialRoom_Controller)CurrentRoom).InterpolateRoomConfigs();
    }

    /// <summary>
    /// Applies the current room's lighting at once; the camera background is set only when both the
    /// camera controller and its game camera exist.
    /// </summary>
    public static void ForceLights() {
        CurrentRoom.SetLights(1);
        RenderSettings.fogColor = CurrentRoom.fogColor;
        if(CameraController._instance && CameraController.GameCamera)
            CameraController.GameCamera.backgroundColor = CurrentRoom.fogColor;
        RenderSettings.fogDensity = CurrentRoom.fogDensity;
        RenderSettings.ambientLight = CurrentRoom.ambientColor;
        if (CurrentRoom.skybox != null)
            RenderSettings.skybox = CurrentRoom.skybox;
    }

    /// <summary>
    /// The player's XP buckets are saved under an unlock key for the next run before the level
    /// change starts; a `LevelLoader` must exist in the scene.
    /// </summary>
    public void PlayerKilled(LevelLoader.Level levelToGoTo)
    {
        GameFlow.Unlocks.Unlock_System.SetUnlock("PLAYER_NEXTRUN_XP", player.playerXP.Buckets, true);

        FindObjectOfType<LevelLoader>().LoadLevel(levelToGoTo);
    }

    /// <summary>
    /// Coroutine for damage that needs a respawn. Only when health exceeds the damage does it fade
    /// out and in, move the player to the closest ground respawn or else the closest air respawn,
    /// and toggle the object to re-run Unity's enable callbacks. Damage is applied in both cases;
    /// with health 10 and damage 10, only the damage is applied.
    /// </summary>
    public IEnumerator RespawnPlayer(Player_CharacterController player, int damage) {
        if (player.CurrentHealth > damage) {
            realLevelBoundaryTime = Time.realtimeSinceStartup;
            
            HUDFade._instance.SetFadeOut(0.4f);
            while (!HUDFade._instance.fadeFinished) {
                yield return null;
            }
            yield return null;
            HUDFade._instance.SetFadeIn(0.4f);


            Vector3? pos = null;
            if (Player_RespawnPoint.closestRespawn) {
                pos = Player_RespawnPoint.closestRespawn.position;
            }
            else if (Player_RespawnPoint.closestAirRespawn) {
                pos = Player_RespawnPoint.closestAirRespawn.position;
            }
            if (pos == null) {
                Debug.LogError("ERROR : NO RESPWAN POINTS FOUND");
            }
            else {
                player.transform.position = pos.Value;
                player.gameObject.SetActive(false);
                player.gameObject.SetActive(true);
                player.SetWalk();
            }
            CombatSystem.DoPlayerDamage(player, damage, CombatSystem.Hit_Strength.SCRATCH, CombatSystem.Damage_Type.DIRECT, player.transform.position + player.transform.forward, true);
            yield return null;
        }
        else {
            CombatSystem.DoPlayerDamage(player, damage, CombatSystem.Hit_Strength.SCRATCH, CombatSystem.Damage_Type.DIRECT, player.transform.position + player.transform.forward, true);
        }

    }

    public static void ShakeCam(float time, Vector3 position) {
        ShakeCam(time, position, 0.1f);
    }

    /// <summary>
    /// Does nothing while camera shake is turned off in `GameInput`; `time` counts down in real
    /// seconds.
    /// </summary>
    public static void ShakeCam(float time, Vector3 position, float intensity) {
        if (!GameInput.cameraShakeActive) {
            return;
        }
        cameraShake newCs = new cameraShake();
        newCs.position = position;
        newCs.intensity = intensity;
        newCs.counter = time;
        cameraShakes.Add(newCs);
    }

    public static void StopShake() {
        cameraShakes.Clear();
    }

    /// <summary>
    /// Only records the request; `LateUpdate` applies it, so several calls in one frame keep the
    /// last time given.
    /// </summary>
    public void HitPause(float time) {
        this.hitPauseTemp = time;
    }

    float? hitPauseTemp = null;

    /// <summary>
    /// Time is warped to 0.05 only when no pause is running; a new request during a pause just
    /// resets the countdown to the new length, which may shorten it. A 0.2 shake at the camera
    /// lasts as long as the pause.
    /// </summary>
    void LateUpdate() {
        if (hitPauseTemp.HasValue) {
            if (hitPauseCounter <= 0){
                pauseTimeDisposer = TimeWrapper.WarpTime(0.05f);
            }

            hitPauseCounter = hitPauseTemp.Value;
            hitPauseTemp = null;

            ShakeCam(hitPauseCounter, CameraController.GameCamera.transform.position, 0.2f);
        }
    }

    /// <summary>
    /// Keeps pools at or below the danger level, in `levelPools` order.
    /// </summary>
    public EnemyPool[] GetPools(int danger) {
        List<EnemyPool> pools = new List<EnemyPool>();
        foreach (EnemyPool pool in levelPools) {
            if (pool.dangerLevel <= danger) {
                pools.Add(pool);
            }
        }

        return pools.ToArray();
    }

    /// <summary>
    /// Uniform random pick among the eligible ground pools (the upper bound of the integer
    /// `Random.Range` is exclusive), or null when there is none; the air and special-pool lookups
    /// below work the same way.
    /// </summary>
    public EnemyPool GetGroundEnemyPool(int danger) {
        List<EnemyPool> pools = new List<EnemyPool>();
        foreach (EnemyPool pool in GetPools(danger)) {
            if (pool.poolType == EnemyPool.PoolType.GROUND) {
                pools.Add(pool);
            }
        }
        if (pools.Count == 0) {
            return null;
        }
        return pools[UnityEngine.Random.Range(0, pools.Count)];
    }

    public EnemyPool GetAirEnemyPool(int danger) {
        List<EnemyPool> pools = new List<EnemyPool>();
        foreach (EnemyPool pool in GetPools(danger)) {
            if (pool.poolType == EnemyPool.PoolType.AIR) {
                pools.Add(pool);
            }
        }
        if (pools.Count == 0) {
            return null;
        }
        return pools[UnityEngine.Random.Range(0, pools.Count)];
    }

    public EnemyPool GetAutomaticEnemyPool(int danger) {
        List<EnemyPool> pools = new List<EnemyPool>();
        foreach (EnemyPool pool in GetPools(danger)) {
            if (pool.poolType == EnemyPool.PoolType.SPECIAL) {
                pools.Add(pool);
            }
        }
        if (pools.Count == 0) {
            return null;
        }
        return pools[UnityEngine.Random.Range(0, pools.Count)];
    }

    /// <summary>
    /// Needs an existing provider, which `InitializePlayer` creates.
    /// </summary>
    public static void ResetEquipment() {
        EquipmentProvider.Reset();
    }

    /// <summary>
    /// The next `InitializeEquipmentProvider` then rebuilds from the character's unlocked equipment
    /// instead of the old locker.
    /// </summary>
    public static void ClearEquipment() {
        EquipmentProvider = null;
    }

    void OnApplicationFocus(bool focused) {
        if (!focused) {
            Platform.Current.FocusLost();
        }
        else {
            Platform.Current.FocusRecovered();
        }
    }

    /// <summary>
    /// Pairs a room with one of its markers. Instances are compared by reference, so each one is a
    /// separate key in `PostProcessLevel`'s per-interest dictionary.
    /// </summary>
    public class InterestMarker {
        public InterestMarker(Room_Controller room, Room_Controller.RoomMarker marker) {
            Room = room;
            Marker = marker;
        }

        public Room_Controller Room { get; private set; }
        public Room_Controller.RoomMarker Marker { get; private set; }
    }

    /// <summary>
    /// `counter` holds the remaining real seconds; `intensity` is the strength at the camera's own
    /// position, scaled down with distance in `FixedUpdate`.
    /// </summary>
    private class cameraShake {
        public float counter;
        public Vector3 position = Vector3.zero;
        public float intensity = 0;
    }
}
