/*
 * Models one room of a level assembled from prefabs: it holds the room's doors, spawners, geometry
 * variants and lighting, and tracks whether the player is in, has seen or has visited it.
 * Configure must run first. It records the danger budget, creates part and pickup spawners, picks
 * one weighted geometry variant and derives fog, colours and lights from it. SetUpSpawners then
 * uses that chosen variant to prune insertors and pick an enemy spawner. Activate instantiates the
 * stored geometry prefabs and lines up corridors and neighbouring rooms. Unload and Deactivate
 * move enemies out, destroy the geometry and hide corridors. Setting the state properties raises
 * the matching events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameFlow;
using GameFlow.Icon;
using GameFlow.Equipment;
using GameFlow.Unlocks;
using GameFlow.Spawners;
using QuavoVio;

public abstract class Room_Controller : MonoBehaviour
{
    [SerializeField]
    private int roomCount = 1;
    [SerializeField]
    private RoomIcons mapIcons;
    [SerializeField]
    private RoomMarker[] markers;
    [HideInInspector]
    public bool hasPathed = false;
    /// <summary>
    /// Backing field for GeometryLoaded: LoadGeometry sets it and UnloadGeometry clears it, so
    /// geometry is never instantiated twice over.
    /// </summary>
    bool geometryLoaded = false; 
    [SerializeField]
    private LevelLoader.Level level = LevelLoader.Level.Factory;
    [SerializeField]
    private RoomKind kind;
    [SerializeField]
    private bool unique = false;
    [SerializeField]
    private string uniqueID = string.Empty;
    /// <summary>
    /// Used by Spawn_Probability only when spawn_Probability_Function is null.
    /// </summary>
    [SerializeField]
    private float spawn_Probability = 1;
    public GameObject[] possibleHallways;
    /// <summary>
    /// ClearConfigurationReferences empties this array and neverConnectTo, but leaves
    /// possibleHallways alone.
    /// </summary>
    public GameObject[] possibleRooms;
    public GameObject[] neverConnectTo;
    [SerializeField]
    private PartSpawnerHub[] partSpawners;
    [SerializeField]
    private PickupSpawnerHub[] pickupSpawners;
    /// <summary>
    /// Starts at the inspector value and grows during Configure by each created spawner's
    /// DangerLevel. Later hubs therefore receive the running total: with a base of 1 and a first
    /// part spawner of danger 2, the next hub is created with 3.
    /// </summary>
    public int roomDangerLevel = 1;
    public event Action OnEntered;
    public event Action OnLeft;

    public event Action OnSeen;
    public event Action OnDiscovered;
    public event Action OnForgotten;

    public event Action OnViewed;
    public event Action OnOutOfView;

    public event Action OnVisited;

    public int RoomCount { get { return roomCount; } }

    public RoomIcon[] MapIcons { get { return mapIcons.Icons; } }

    public RoomMarker[] Markers { get { return markers; } }

    public bool GeometryLoaded
    {
        get => geometryLoaded;
        private set => geometryLoaded = value;
    }
    public LevelLoader.Level Level { get { return level; } }

    public RoomKind Kind { get { return kind; } }

    public bool Unique { get { return unique; } }

    /// <summary>
    /// Stored text is upper-cased on every read, so comparisons through this property ignore the
    /// case used in the inspector.
    /// </summary>
    public string UniqueID { get { return uniqueID.ToUpper(); } }

    public CollectiblePart[] SpawnedParts
    {
        // Rebuilt on every read, and includes only hubs whose instance exists and reports
        // HasSpawned.
        get => (from spawner in partSpawners where spawner.SpawnerInstance != null && spawner.SpawnerInstance.HasSpawned
                select spawner.SpawnerInstance.ItemSpawned).ToArray();
    }

    private bool current;
    public bool Current
    {
        // On a false-to-true change the room and every neighbour behind a door with a corridor are
        // marked seen, and the room is marked visited. OnEntered fires on every assignment of
        // true, even a repeated one. OnLeft fires only on a true-to-false change.
        get
        {
            return current;
        }
        set
        {
            bool previousValue = current;
            current = value;
            if(current)
            {
                if(!previousValue)
                {
                    Seen = true;
                    Visited = true;

                    foreach(Door_Controller door in doors)
                    {
                        if(door.corridor != null)
                        {
                            // Expects connectsTo to be set whenever a door has a corridor.
                            door.connectsTo.room.Seen = true;
                        }
                    }
                }

                if(OnEntered != null)
                {
                    OnEntered();
                }
            }
            else if(previousValue && OnLeft != null)
            {
                OnLeft();
            }
        }
    }

    /// <summary>
    /// Recomputed through the Level_Controller singleton on every read, so it follows the current
    /// room as it changes.
    /// </summary>
    public int DistanceToCurrentRoom { get { return Level_Controller._instance.GetDistance(this, Level_Controller.CurrentRoom); } }

    private bool seen;

    public bool Seen
    {
        get
        {
            return seen;
        }
        // OnSeen fires on every assignment of true, even when the room was already seen.
        // OnDiscovered fires only on false to true, and OnForgotten only on true to false.
        set
        {
            bool previousValue = seen;
            seen = value;
            if(seen && OnSeen != null)
            {
                OnSeen();
            }
            if(!previousValue && seen && OnDiscovered != null)
            {
                OnDiscovered();
            }
            if(previousValue && !seen && OnForgotten != null)
            {
                OnForgotten();
            }
        }
    }

    private bool inView;
    public bool InView
    {
        get
        {
            return inView;
        }
        // Events fire only when the value actually changes; assigning the same value does nothing.
        set
        {
            if(value != inView)
            {
                inView = value;
                if(inView && OnViewed != null)
                {
                    OnViewed();
                }
                else if(!inView && OnOutOfView != null)
                {
                    OnOutOfView();
                }
            }
        }
    }
    private bool visited;
    public bool Visited
    {
        get
        {
            return visited;
        }
        // One-way latch: once true, every later assignment (including false) is ignored. This
        // means the ROOMS_VISITED unlock counter goes up at most once per room.
        set
        {
            if(!visited)
            {
                if(value)
                {
                    visited = value;
                    Unlock_System.IncrementUnlock("ROOMS_VISITED", true);

                    if(OnVisited != null)
                    {
                        OnVisited();
                    }
                }
            }
        }
    }

    public bool isSecret = false;

    public FloatReturnLogic spawn_Probability_Function;

    public float Spawn_Probability
    {
        get
        {
            if(spawn_Probability_Function == null)
            {
                return spawn_Probability;
            }
            return spawn_Probability_Function.GetValue();
        }
    }

    /// <summary>
    /// Reset in Configure, then set true if any part or pickup hub reports that it added a spawner.
    /// </summary>
    public bool hasSpawner = false;
    /// <summary>
    /// Filled only from the selected geometry variant in SetUpSpawners; stays null if no variant
    /// was chosen or the variant has none.
    /// </summary>
    private EnemySpawner[] enemySpawners;
    public EnemySpawner spawnerToUse;

    /// <summary>
    /// True if any part hub holds a collectible part that is not yet collected, or any pickup hub
    /// has spawned anything. Null and destroyed hubs are skipped through Unity's object truth test.
    /// </summary>
    public bool HasSpawnerAvailable
    {
        get
        {
            for(int i = 0; i < partSpawners.Length; i++)
            {
                PartSpawnerHub partSpawner = partSpawners[i];
                if(partSpawner)
                {
                    CollectiblePart partReference = partSpawner.PartSpawned;
                    if(partReference && partReference.isCollectible && !partReference.hasBeenCollected)
                    {
                        return true;
                    }
                }
            }
            for(int i = 0; i < pickupSpawners.Length; i++)
            {
                PickupSpawnerHub pickupSpawner = pickupSpawners[i];
                if(pickupSpawner && pickupSpawner.PartSpawned)
                {
                    return true;
                }
            }

            return false;
        }
    }

    [SerializeField]
    private GameObject minimapRoom;
    private GameObject minimapRoomInstance;
    public GameObject MinimapRoom
    {
        // Created lazily from the prefab on first read and named after this room. Unity's == null
        // also counts a destroyed instance, so a destroyed instance is recreated on the next read.
        get
        {
            if(minimapRoomInstance == null)
            {
                minimapRoomInstance = Instantiate(minimapRoom);
                minimapRoomInstance.name = gameObject.name;
            }
            return minimapRoomInstance;
        }
    }

    public Door_Controller[] doors;

    /// <summary>
    /// Deferred LINQ queries: they are re-evaluated against the current doors array each time they
    /// are enumerated.
    /// </summary>
    public IEnumerable<Door_Controller> ConnectedDoors
    {
        get => from door in doors where door.corridor != null select door;
    }
    public IEnumerable<Room_Controller> AdjacentRooms
    {
        get => from door in doors where door.connectsTo != null select door.connectsTo.room;
    }

    /// <summary>
    /// Compares only against the room behind each connected door, so a room is never adjacent to
    /// itself unless a door links back to it.
    /// </summary>
    public bool IsAdjacentTo(Room_Controller room)
    {
        return doors.Any(door => door.connectsTo != null && door.connectsTo.room == room);
    }

    abstract public Vector3 MinimapPosition { get; }
    abstract public Quaternion MinimapRotation { get; }

    public abstract int CalculateHeightDistance(Room_Controller otherRoom);
    public abstract int CalculateHeightDistance(Door_Controller otherDoor);
    public abstract bool OverlapsInHeight(Room_Controller otherRoom);

    /// <summary>
    /// Tears down everything the room owns: corridors before their doors, spawner instances before
    /// their hubs, and insertors after SetNoSpawner. Each array is then replaced with an empty one,
    /// so any loop that runs later iterates nothing.
    /// </summary>
    private void OnDestroy()
    {
        spawnerToUse = null;
        minimapRoomInstance = null;
        for(int i = 0; i < doors.Length; i++)
        {
            if(doors[i])
            {
                Door_Controller door = doors[i];
                if(door.corridor)
                {
                    Destroy(door.corridor);
                }
                Destroy(door);
            }
        }
        doors = new Door_Controller[0];
        if(loadedGeometry != null)
        {
            foreach(var ob in loadedGeometry)
            {
                if(ob)
                {
                    Destroy(ob);
                }
            }
        }
        loadedGeometry = null;
        geometryToSpawn.Clear();
        selectedGeometry = null;
        for(int i = 0; i < partSpawners.Length; i++)
        {
            PartSpawnerHub partSpawner = partSpawners[i];
            if(partSpawner)
            {
                if(partSpawner.SpawnerInstance)
                {
                    Destroy(partSpawner.SpawnerInstance);
                }
                Destroy(partSpawner);
            }
        }
        partSpawners = new PartSpawnerHub[0];

        for(int i = 0; i < pickupSpawners.Length; i++)
        {
            PickupSpawnerHub pickupSpawner = pickupSpawners[i];
            if(pickupSpawner)
            {
                if(pickupSpawner.SpawnerInstance)
                {
                    Destroy(pickupSpawner.SpawnerInstance);
                }
                Destroy(pickupSpawner);
            }
        }
        pickupSpawners = new PickupSpawnerHub[0];
        for(int i = 0; i < insertors.Length; i++)
        {
            Enemy_Insertor_Room ins = insertors[i];
            if(ins)
            {
                ins.SetNoSpawner();
                Destroy(ins);
            }
        }
        insertors = new Enemy_Insertor_Room[0];
    }

    #region configuration


    /// <summary>
    /// Returns roomDangerLevel, which after Configure already includes the danger of created
    /// spawners rather than the inspector value.
    /// </summary>
    public int BaseDanger
    {
        get
        {
            return roomDangerLevel;
        }
    }

    /// <summary>
    /// Danger budget passed to Configure; SetUpSpawners uses it as the upper bound for an enemy
    /// spawner's dangerLevel.
    /// </summary>
    int givenDangerLevel;

    public int GetGivenDanger()
    {
        return givenDangerLevel;
    }

    /// <summary>
    /// Needs Configure to have run first, because it reads selectedGeometry and the insertors that
    /// Configure's geometry step added. Insertors listed as invalid for the chosen variant or for
    /// blocked doors are disabled and pruned, and one enemy spawner copy is set up.
    /// ClearUnusedInsertors then runs on whatever insertors remain.
    /// </summary>
    public void SetUpSpawners()
    {
        // Update selected geometry insertor
        if(selectedGeometry != null && selectedGeometry.invalidInsertors.Length > 0)
        {
            SetIncompatibleInsertors(selectedGeometry.invalidInsertors);
        }
        // Update door based insertors
        foreach(Door_Controller door in doors)
        {
            if(door.isBlocked)
            {
                SetIncompatibleInsertors(door.invalidInsertorsIfBlocked);
            }
        }


        if(selectedGeometry != null && selectedGeometry.enemySpawners != null)
        {
            // When no variant was selected, enemySpawners keeps its previous value (null on first
            // use), and no enemy spawner is chosen.
            enemySpawners = selectedGeometry.enemySpawners;
        }


        if(enemySpawners != null && enemySpawners.Length > 0)
        {
            List<EnemySpawner> possibleSpawners = new List<EnemySpawner>();

            // Only spawners within the budget qualify. With a given danger of 3 and spawners of
            // danger 1, 2 and 4, the candidates are 1 and 2. The selector takes dangerLevel in the
            // same slot where geometry selection passes its weight field.
            for(int i = 0; i < enemySpawners.Count(); i++)
            {
                if(enemySpawners[i]
                   && enemySpawners[i].dangerLevel <= givenDangerLevel)
                {
                    possibleSpawners.Add(enemySpawners[i]);
                }
            }

            RandomSelector<EnemySpawner, int> enemySpawnerSelector = RandomSelector.CreateIntSelector(possibleSpawners, spawner => spawner.dangerLevel);

            EnemySpawner selectedSpawner = !enemySpawnerSelector.IsEmpty ? enemySpawnerSelector.Select() : null;

            if(selectedSpawner)
            {
                // A copy of the prefab is used, placed at the room origin with zero local
                // rotation. The copy, not the prefab, becomes spawnerToUse and receives
                // SetUpSpawn.
                selectedSpawner = Instantiate(selectedSpawner.gameObject).GetComponent<EnemySpawner>();
                selectedSpawner.transform.parent = transform;
                selectedSpawner.transform.localPosition = Vector3.zero;
                selectedSpawner.transform.localEulerAngles = Vector3.zero;
                spawnerToUse = selectedSpawner;

                selectedSpawner.GetComponent<EnemySpawner>().SetUpSpawn(this);
            }
        }

        // clear unused insertors
        ClearUnusedInsertors();
    }

    /// <summary>
    /// The first block runs only while no geometry is loaded: it activates the object, instantiates
    /// the geometry and lets each door decide whether it is blocked. Every call then sets lights to
    /// 0, positions corridors and neighbours, starts automatic spawning and marks the room seen.
    /// </summary>
    public void Activate()
    {
        if(!GeometryLoaded)
        {
            gameObject.SetActive(true);
            LoadGeometry();
            foreach(Door_Controller d in doors)
            {
                d.SetIfBlocked();
            }
        }
        SetLights(0);
        PlaceCorridors();
        SpawnAutomatic();
        Seen = true;
    }

    protected virtual void PlaceCorridors()
    {
        foreach(Door_Controller door in doors)
        {
            if(door.corridor != null)
            {
                // A corridor being shown for the first time takes the door's position and
                // rotation; one already active is only moved, so it keeps its rotation.
                if(!door.corridor.gameObject.activeSelf)
                {
                    door.corridor.gameObject.SetActive(true);
                    door.corridor.transform.position = door.transform.position;
                    door.corridor.transform.rotation = door.transform.rotation;
                }
                else
                {
                    door.corridor.transform.position = door.transform.position;
                }
                // Moves the neighbouring room so its matching door meets this door.
                door.connectsTo.room.Place(door);
            }
        }
    }


    /// <summary>
    /// Returns false without changing anything if any corridor is open. Otherwise each enemy inside
    /// is handed to the room that its nearest corridor's GetRoom reports, so it leaves this room's
    /// hierarchy before the room is deactivated.
    /// </summary>
    public bool Unload()
    {
        foreach(Door_Controller d in doors)
        {
            if(d.corridor != null
               && d.corridor.IsOpen)
            {
                Debug.LogWarning("Preventing room unloading because one of its doors' corridor is opened", d);
                Debug.LogWarning("CurrentRoom", Level_Controller.CurrentRoom);
                return false;
            }
        }

        Enemy_CharacterController[] enemies = GetComponentsInChildren<Enemy_CharacterController>();
        foreach(Enemy_CharacterController enemy in enemies)
        {
            float closestDistance = float.MaxValue;
            Corridor_Controller closestCorridor = null;
            foreach(Door_Controller d in doors)
            {
                Corridor_Controller corridor = d.corridor;
                if(corridor)
                {
                    // Squared distances keep the same ordering as real distances without a square
                    // root. Corridors 3 and 4 units away compare as 9 and 16.
                    float distance = (corridor.transform.position - enemy.transform.position).sqrMagnitude;
                    if(distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestCorridor = corridor;
                    }
                }
            }
            if(closestCorridor != null)
            {
                Room_Controller newParentRoom = closestCorridor.GetRoom(enemy);
                if(newParentRoom != this)
                {
                    enemy.transform.parent = newParentRoom.transform;
                }
            }
        }
        return true;
    }

    public void Deactivate()
    {
        // Radial rooms keep their GameObject active; every other room is hidden.
        if(!(this is GameFlow.Level3.RadialRoom_Controller))
        {
            gameObject.SetActive(false);
        }
        UnloadGeometry();
        foreach(Door_Controller d in doors)
        {
            #region Hack on deactivate door for perm locked doors
            // Doors with a connection are reset to unblocked, and doors without one are forced
            // blocked.
            if(d.connectsTo != null)
            {
                d.SetUnblocked();
            }
            else
            {
                d.SetBlocked();
            }
            #endregion
            // The corridor is hidden only when the rooms at both of its ends are inactive, so a
            // corridor still leading to an active or radial room stays visible.
            if(d.corridor
               && d.corridor != null
               && !d.corridor.from.room.gameObject.activeSelf
               && !d.corridor.to.room.gameObject.activeSelf)
            {
                d.corridor.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Translates the whole room so the connected door lands on the reference door; rotation is
    /// untouched. A reference door at (10,0,0) and a connected door at (2,0,5) move the room by
    /// (8,0,-5).
    /// </summary>
    public virtual void Place(Door_Controller referenceDoor)
    {
        Door_Controller to = referenceDoor.connectsTo;
        Vector3 toMove = referenceDoor.transform.position - to.transform.position;
        transform.position += toMove;
    }

    /// <summary>
    /// The order matters: spawners are created before geometry is chosen, and ConfigureGeometry
    /// runs only when a variant was picked. This must happen before LoadGeometry, which
    /// instantiates the list built here.
    /// </summary>
    public virtual void Configure(int dangerLevel)
    {
        givenDangerLevel = dangerLevel;
        hasSpawner = false;

        CreatePartSpawners();

        CreatePickupSpawners();

        SelectGeometriesToSpawn();

        if(selectedGeometry != null)
        {
            ConfigureGeometry();
        }
    }

    private void CreatePartSpawners()
    {
        foreach(PartSpawnerHub p in partSpawners)
        {
            // Each hub receives the current roomDangerLevel, which the previous hubs in this loop
            // may already have raised.
            bool hasSpawnerAdded = p.CreateSpawner(Level_Controller.EquipmentProvider, Level, roomDangerLevel);
            if(hasSpawnerAdded)
            {
                hasSpawner = true;
                roomDangerLevel += p.SpawnerInstance.DangerLevel;
            }
        }
    }

    private void CreatePickupSpawners()
    {
        foreach(PickupSpawnerHub p in pickupSpawners)
        {
            bool hasSpawnerAdded = p.CreateSpawner(Level, roomDangerLevel);
            if(hasSpawnerAdded)
            {
                hasSpawner = true;
                roomDangerLevel += p.SpawnerInstance.DangerLevel;
            }
        }
    }

    /// <summary>
    /// The main geometry is always added. Then one weighted variant is picked, along with its main
    /// piece and one of its sub-geometries chosen uniformly. ClearGeometries empties the source
    /// fields afterwards, so a later call finds nothing to choose and leaves geometryToSpawn empty.
    /// </summary>
    private void SelectGeometriesToSpawn()
    {
        geometryToSpawn.Clear();
        if(main_Geometry != null)
        {
            geometryToSpawn.Add(main_Geometry);
        }

        if(possible_Geometry != null && possible_Geometry.Length > 0)
        {
            RandomSelector<PossibleGeometries, int> subGeometrySelector = RandomSelector.CreateIntSelector(possible_Geometry, (g) => g.weight);

            selectedGeometry = !subGeometrySelector.IsEmpty ? subGeometrySelector.Select() : null;

            if(selectedGeometry != null)
            {
                if(selectedGeometry.main != null)
                {
                    geometryToSpawn.Add(selectedGeometry.main);
                }

                if(selectedGeometry.geometries != null && selectedGeometry.geometries.Length > 0)
                {
                    // The integer overload of Random.Range excludes the maximum, so three
                    // sub-geometries give an index of 0, 1 or 2.
                    int index = UnityEngine.Random.Range(0, selectedGeometry.geometries.Length);
                    GameObject selectedSubGeometry = selectedGeometry.geometries[index];
                    if(selectedSubGeometry != null)
                    {
                        geometryToSpawn.Add(selectedSubGeometry);
                    }
                    else
                    {
                        if(selectedGeometry.main != null)
                        {
                            Debug.LogWarning(string.Format("Selected subgeometry {0} for {1} [{2}] was empty", index, gameObject.name, selectedGeometry.main.name), gameObject);
                        }
                        else
                        {
                            Debug.LogWarning(string.Format("Selected subgeometry {0} for {1} was empty", index, gameObject.name), gameObject);
                        }
                    }
                }
            }
            // Must run before ClearGeometries, because it walks possible_Geometry to destroy the
            // insertors of variants that were not chosen.
            UpdateEnemySpawners();

            ClearGeometries();
        }
    }

    private void ClearGeometries()
    {
        main_Geometry = null;
        possible_Geometry = new PossibleGeometries[0];
    }

    /// <summary>
    /// Adds the chosen variant's extra insertors. It then destroys the GameObject of every insertor
    /// belonging to another variant, unless that insertor is already in the room's list.
    /// </summary>
    private void UpdateEnemySpawners()
    {
        if(selectedGeometry != null)
        {
            AddNewInsertors(selectedGeometry.extraInsertors);
        }


        for(int i = 0; i < possible_Geometry.Length; i++)
        {
            PossibleGeometries geometry = possible_Geometry[i];
            if(geometry != null
               && geometry != selectedGeometry)
            {
                for(int j = 0; j < geometry.extraInsertors.Length; j++)
                {
                    if(!insertors.Contains(geometry.extraInsertors[j]))
                    {
                        Destroy(geometry.extraInsertors[j].gameObject);
                    }
                }
            }
        }
    }

    public void ClearConfigurationReferences()
    {
        possibleRooms = new GameObject[0];
        neverConnectTo = new GameObject[0];
    }

    /// <summary>
    /// t = Random.value lies in [0,1], and sin(-π/2 + π/2·t) rises from -1 to 0, so the factor 1 +
    /// sin(...) spans [0,1]. Density therefore lands between FogDensity1 and FogDensity2, with more
    /// results near FogDensity1. Example: t = 0.5 gives a factor of about 0.293, so densities of
    /// 0.01 and 0.05 yield about 0.0217.
    /// </summary>
    private void ConfigureGeometry()
    {
        fogDensity = selectedGeometry.FogDensity1 + (selectedGeometry.FogDensity2 - selectedGeometry.FogDensity1) * (1 + Mathf.Sin(-Mathf.PI / 2 + Mathf.PI / 2 * UnityEngine.Random.value));

        fogColor = selectedGeometry.FogColor.Evaluate(UnityEngine.Random.value);
        ambientColor = selectedGeometry.AmbientColor.Evaluate(UnityEngine.Random.value);

        skybox = selectedGeometry.skybox;

        if(selectedGeometry.possible_Lights != null && selectedGeometry.possible_Lights.Length > 0)
        {
            int geometryIndex = UnityEngine.Random.Range(0, selectedGeometry.possible_Lights.Length);
            if(selectedGeometry.possible_Lights[geometryIndex] != null)
            {
                // The light prefab is created at the room's pose only to collect its lights. Each
                // Light's transform is moved under main_Lights before the temporary object is
                // destroyed, so the lights are kept.
                GameObject g = (GameObject)Instantiate(selectedGeometry.possible_Lights[geometryIndex], transform.position, transform.rotation);
                Light[] lightsToChange = g.GetComponentsInChildren<Light>();
                foreach(Light l in lightsToChange)
                {
                    l.transform.parent = main_Lights.transform;
                }
                Destroy(g);
            }
        }
    }

    #endregion
    #region spawning

    /// <summary>
    /// Depth-first: each child's descendants are processed before the child itself. The object
    /// passed in is never processed itself, only its descendants.
    /// </summary>
    public void CalculatePathFinding(GameObject ob)
    {
        foreach(Transform t in ob.transform)
        {
            CalculatePathFinding(t.gameObject);
            if(t.GetComponent<PathFinding_Node>())
            {
                t.GetComponent<PathFinding_Node>().CalculateConnections();
            }
        }
    }


    #endregion

    /// <summary>
    /// Activate calls this with 0 each time the room is activated.
    /// </summary>
    public virtual void SetLights(float ammount)
    {
        main_Lights.SetLights(ammount);
    }

    public virtual void SetLightsIntensity(float ammount)
    {
        main_Lights.SetLightsIntensity(ammount);
    }

    public float fogDensity;

    public GameObject main_Geometry;
    public Room_Lights main_Lights;
    public PossibleGeometries[] possible_Geometry;

    /// <summary>
    /// Null until LoadGeometry runs and again after UnloadGeometry.
    /// </summary>
    public List<GameObject> loadedGeometry;
    private PossibleGeometries selectedGeometry;
    /// <summary>
    /// Filled by SelectGeometriesToSpawn during Configure and read by LoadGeometry; the list object
    /// itself is never replaced.
    /// </summary>
    private readonly List<GameObject> geometryToSpawn = new List<GameObject>();

    #region Loading

    public void LoadGeometry()
    {
        if(!GeometryLoaded)
        {
            loadedGeometry = new List<GameObject>();
            for(int i = 0; i < geometryToSpawn.Count; i++)
            {
                GameObject ob = InstantiateGeometry(geometryToSpawn[i]);
                loadedGeometry.Add(ob);
            }
            GeometryLoaded = true;
        }
    }

    public virtual void UnloadGeometry()
    {
        if(GeometryLoaded)
        {
            foreach(var ob in loadedGeometry)
            {
                Destroy(ob);
            }
            loadedGeometry = null;
            GeometryLoaded = false;
        }
    }

    /// <summary>
    /// The prefab's own world position is reused as an offset in room space. A prefab authored at
    /// (0,2,0) ends up two units along the room's local up axis, and rotation follows the room.
    /// </summary>
    private GameObject InstantiateGeometry(GameObject geometryPrefab)
    {
        Vector3 prefabPosition = geometryPrefab.transform.position;

        GameObject g = (GameObject)Instantiate(geometryPrefab, transform.position, transform.rotation);
        g.transform.parent = transform;
        g.transform.localPosition = prefabPosition;

        return g;
    }

    #endregion


    #region insertor management

    public Color fogColor;
    public Color ambientColor;
    public Material skybox;

    /// <summary>
    /// Disables every insertor given, then rebuilds the room's list keeping only insertors whose
    /// spawns flag is still set. Any insertor already flagged off is dropped as well.
    /// </summary>
    public void SetIncompatibleInsertors(Enemy_Insertor_Room[] noValid)
    {
        List<Enemy_Insertor_Room> newNoValids = new List<Enemy_Insertor_Room>(noValid);
        foreach(Enemy_Insertor_Room ins in newNoValids)
        {
            ins.SetNoSpawner();
        }

        List<Enemy_Insertor_Room> newInsertors = new List<Enemy_Insertor_Room>();
        for(int i = 0; i < insertors.Length; i++)
        {
            if(insertors[i].spawns)
            {
                newInsertors.Add(insertors[i]);
            }
        }

        insertors = newInsertors.ToArray();
    }


    /// <summary>
    /// Appends without checking for duplicates; the array is replaced by a new one.
    /// </summary>
    public void AddNewInsertors(IEnumerable<Enemy_Insertor_Room> newInsertors)
    {
        List<Enemy_Insertor_Room> currentInsertors = new List<Enemy_Insertor_Room>(insertors);
        foreach(Enemy_Insertor_Room insertor in newInsertors)
        {
            currentInsertors.Add(insertor);
        }

        insertors = currentInsertors.ToArray();
    }

    /// <summary>
    /// Always returns a new array, which is empty when nothing matches.
    /// </summary>
    public Enemy_Insertor_Room[] GetInsertors(System.Predicate<Enemy_Insertor_Room> predicate)
    {
        List<Enemy_Insertor_Room> ins = new List<Enemy_Insertor_Room>();
        foreach(Enemy_Insertor_Room i in insertors)
        {
            if(predicate(i))
            {
                ins.Add(i);
            }
        }
        return ins.ToArray();
    }

    public Enemy_Insertor_Room[] insertors;

    #endregion


    #region spawning

    /// <summary>
    /// Both spawn calls do nothing when SetUpSpawners chose no spawner.
    /// </summary>
    public void SpawnAutomatic()
    {
        if(spawnerToUse)
        {
            spawnerToUse.SpawnAutomatic();
        }
    }


    public void SpawnEnemies()
    {
        if(spawnerToUse)
        {
            spawnerToUse.Spawn();
        }
    }

    /// <summary>
    /// Returns false when there is no spawner or it is not Alive. Otherwise it returns true only if
    /// every enemy still parented under the room has health of 0 or less, and also when no enemies
    /// remain under it. Enemies moved away by Unload are not counted.
    /// </summary>
    public bool AllEnemiesDefeated()
    {
        if(spawnerToUse
           && spawnerToUse.Alive)
        {
            Enemy_CharacterController[] enemies = GetComponentsInChildren<Enemy_CharacterController>();
            foreach(Enemy_CharacterController enemy in enemies)
            {
                if(enemy.currentHealth > 0)
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Calls SetNoSpawner on every insertor still listed, including any that SetUpSpawners kept.
    /// </summary>
    public void ClearUnusedInsertors()
    {
        foreach(Enemy_Insertor_Room insertor in insertors)
        {
            insertor.SetNoSpawner();
        }
    }

    #endregion

    /// <summary>
    /// Serializable inspector data with read-only accessors; the Range attribute limits probability
    /// to 0..1 only when edited in the inspector.
    /// </summary>
    [Serializable]
    public class RoomMarker
    {
        [SerializeField]
        private GameObject mark;

        [SerializeField]
        private int minDistance;

        [SerializeField]
        private MarkerType type = MarkerType.Sights;

        [SerializeField, Range(0f, 1f)]
        private float probability = 1;

        public MarkerType Type { get => type; }
        public GameObject Mark { get => mark; }
        public float Probability { get => probability; }
        public int MinDistance { get => minDistance; }
    }

    /// <summary>
    /// No member has the value 0, so default(MarkerType) is not a named value; the marker field
    /// starts at Sights instead.
    /// </summary>
    public enum MarkerType
    {
        Boss = 1,
        Sights = 2
    }
}
