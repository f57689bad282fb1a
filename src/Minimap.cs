/*
 * Builds a copy of the level map under a root placed away from the level, with one object per
 * room, one per corridor (made from the corridor's origin door) and one icon holder per room.
 * Initialize runs once the level reports a current room. It parents the camera and compass under a
 * pivot object, links each door to its destination room, and subscribes the visibility toggles to
 * the four static sinks. Each frame, Update refreshes icons on a timer, slides the pivot toward
 * the current room and eases its yaw toward either the game camera's heading or stick input. Room
 * and door colours read shared state: the current room, ShowAllRooms, ShowGenericIcons and level
 * height differences.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFlow.Icon;
using SimpleRx;

public class Minimap : MonoBehaviour
{
    [SerializeField]
    GameObject Door;
    [SerializeField]
    Camera minimapCamera;

    /// <summary>
    /// Seconds since the current slide began; it is reset when the pivot reaches its destination or
    /// when the first room is entered.
    /// </summary>
    float camMoveTime;

    /// <summary>
    /// Slide state: Org is where the slide started, Dst is where it ends, and cameraTarget is the
    /// interpolated point applied to the pivot.
    /// </summary>
    Vector3 cameraTargetOrg;
    Vector3 cameraTargetDst;
    Vector3 cameraTarget;

    [SerializeField]
    GameObject compass;
    Renderer compassRenderer;

    [SerializeField]
    IconsHolder iconsHolder;

    [SerializeField]
    RoomIcon playerIcon;

    [SerializeField]
    RoomIcon pickupIcon;

    Transform iconsParent;

    /// <summary>
    /// Returns early when the value is unchanged, so repeated sink values cause no recolour. When
    /// it does change, every room and door is recoloured because their visibility reads this flag.
    /// </summary>
    public bool ShowAllRooms
    {
        get { return showAllRooms; }
        private set
        {
            if (value == showAllRooms)
                return;

            showAllRooms = value;
            foreach (var room in rooms)
                room.RefreshColor();
            foreach (var door in doors)
                door.RefreshColor();
        }
    }
    /// <summary>
    /// Unlike ShowAllRooms, this setter applies even when the value is unchanged, toggling Boss
    /// icons in every holder.
    /// </summary>
    public bool ShowBossIcons
    {
        get { return showBossIcons; }
        private set
        {
            showBossIcons = value;
            if (showBossIcons)
                EnableIcons(RoomIcon.Type.Boss);
            else
                DisableIcons(RoomIcon.Type.Boss);
        }
    }
    public bool ShowPickupIcons
    {
        get { return showPickupIcons; }
        private set
        {
            showPickupIcons = value;
            if (showPickupIcons)
                EnableIcons(RoomIcon.Type.Spawner);
            else
                DisableIcons(RoomIcon.Type.Spawner);
        }
    }
    /// <summary>
    /// ShowSecretsSink drives this in Initialize. MinimapRoom.Visible also reads it for secret
    /// rooms, but this setter does not recolour rooms.
    /// </summary>
    public bool ShowGenericIcons
    {
        get { return showGenericIcons; }
        private set
        {
            showGenericIcons = value;
            if (showGenericIcons)
                EnableIcons(RoomIcon.Type.Transition, RoomIcon.Type.Unconditional);
            else
                DisableIcons(RoomIcon.Type.Transition, RoomIcon.Type.Unconditional);
        }
    }


    bool showAllRooms;
    bool showBossIcons;
    bool showPickupIcons;
    bool showGenericIcons;
    /// <summary>
    /// Subscriptions made in Initialize and disposed in OnDestroy.
    /// </summary>
    HashSet<System.IDisposable> sinkDisposers = new HashSet<System.IDisposable>();

    /// <summary>
    /// Filled by CreateRoomIcons; MinimapRoom.Destroy removes its own entry.
    /// </summary>
    Dictionary<MinimapRoom, IconsHolder> roomIcons = new Dictionary<MinimapRoom, IconsHolder>();

    List<MinimapRoom> rooms = new List<MinimapRoom>();
    List<MinimapDoor> doors = new List<MinimapDoor>();

    /// <summary>
    /// Setting a different room recolours everything, since colours depend on which room is
    /// current.
    /// </summary>
    MinimapRoom CurrentRoom
    {
        get { return currentRoom; }
        set
        {
            if (value != currentRoom)
            {
                currentRoom = value;
                foreach (var room in rooms)
                    room.RefreshColor();
                foreach (var door in doors)
                    door.RefreshColor();
            }
        }
    }
    MinimapRoom currentRoom;

    public float camRotationTime = 0.1f;
    /// <summary>
    /// Interval in seconds between icon refresh passes.
    /// </summary>
    float iconRefreshTime = 0.5f;
    bool initialized = false;

    [SerializeField]
    Color currentColor = Color.white;
    [SerializeField]
    Color visitedColor = Color.gray;
    [SerializeField]
    Color seenColor = Color.cyan;
    [SerializeField]
    Color secretColor = Color.green;
    [SerializeField]
    Color unseenColor = Color.clear;
    /// <summary>
    /// Multiplied into a colour after scaling by 1.5/(|height difference|+1). One level apart gives
    /// 0.75, so (0.75,0.75,0.75,0.5625); two levels apart gives 0.5.
    /// </summary>
    [SerializeField]
    Color heightColorMod = new Color(1,1,1,0.75f);
    [SerializeField]
    Color openDoorColor = Color.white;
    [SerializeField]
    Color closedDoorColor = Color.black;

    /// <summary>
    /// The minimap root is moved here in Initialize, and rooms and doors are placed by local
    /// position relative to it.
    /// </summary>
    Vector3 offset = new Vector3(1000,0,0);
    [SerializeField]
    Vector3 cameraOffset = Vector3.zero;
    [SerializeField]
    float camMovementTime = 0.2f;

    GameObject cameraPoint;
    [SerializeField]
    float zoomPerSecond = 2.0f;
    /// <summary>
    /// Replaced in Initialize by the camera's orthographic size from the inspector.
    /// </summary>
    float originalZoom = 10.0f;
    [SerializeField]
    float minOrtographicSize = 3.0f;
    [SerializeField]
    float maxOrtographicSize = 15.0f;
    /// <summary>
    /// Yaw easing: the pivot turns from srcAngle to tgtAngle over camRotationTime, curAngle is the
    /// yaw applied so far and camRotTime is the time elapsed.
    /// </summary>
    float srcAngle = 0.0f;
    float curAngle = 0.0f;
    float camRotTime = 0.0f;
    float tgtAngle = 0.0f;
    /// <summary>
    /// Real time at the end of the last Update, used to measure interactive frames independently of
    /// the time scale.
    /// </summary>
    float prevMoveTime = 0.0f;
    float iconRefreshTimer = 0.0f;

    /// <summary>
    /// Order matters here. The pivot must exist before the rooms, because CreateRoomIcons reads its
    /// rotation. ConnectDoors must run before any door recolour, because door colouring
    /// dereferences roomTo. A door is created only when it is its corridor's from end, so a
    /// corridor listed by both of its rooms is drawn once.
    /// </summary>
    public void Initialize()
    {
        if (initialized) return;
        initialized = true;

        transform.position = offset;

        cameraPoint = new GameObject("CameraPointer");
        cameraPoint.transform.parent = transform;
        cameraPoint.transform.localPosition = Vector3.zero;
        cameraPoint.transform.rotation = Quaternion.identity;

        minimapCamera.transform.parent = cameraPoint.transform;
        minimapCamera.transform.localPosition = cameraOffset;
        minimapCamera.transform.LookAt(cameraPoint.transform);

        originalZoom = minimapCamera.orthographicSize;
        // The interactive zoom starts at double the default; for example 10 gives 20.
        interactiveZoom = originalZoom * 2;

        compass.transform.parent = cameraPoint.transform;
        // The compass sits halfway between the pivot and the camera and faces the camera.
        compass.transform.localPosition = minimapCamera.transform.localPosition * 0.5f;
        compass.transform.LookAt(minimapCamera.transform);

        cameraTarget = cameraPoint.transform.position;
        cameraTargetDst = cameraTarget;
        cameraTargetOrg = cameraTarget;

        iconsParent = new GameObject("Icons").transform;
        iconsParent.parent = this.transform;
        iconsParent.localPosition = Vector3.zero;

        foreach (var room in Level_Controller.roomList)
        {
            var mini = CreateMinimapRoom(room);
            foreach (Door_Controller d in room.doors)
            {
                if (d != null && d.corridor != null && d == d.corridor.from)
                {
                    var miniDoor = CreateMinimapDoor(d, mini);
                    doors.Add(miniDoor);
                }
            }
            rooms.Add(mini);
        }

        // Unlockable icons are always enabled; the other icon types follow the sinks.
        EnableIcons(RoomIcon.Type.Unlockable);

        ConnectDoors();
        // CurrentRoom is still null at this point, so onEntered snaps the pivot to the current
        // room instead of sliding. Only the first room flagged current is entered.
        foreach (var room in rooms)
        {
            if (room.IsCurrent)
            {
                room.onEntered();
                break;
            }
        }
        // The MinimapRoom constructor coloured each room before any was current, and door
        // constructors skipped colouring, so everything is recoloured here.
        foreach (var room in rooms)
        {
            room.RefreshColor();
        }
        foreach(var door in doors)
        {
            door.RefreshColor();
        }

        sinkDisposers.Add(MinimapSinks.ShowBossesSink.Subscribe(val => { ShowBossIcons = val; }));
        sinkDisposers.Add(MinimapSinks.ShowPickupsSink.Subscribe(val => { ShowPickupIcons = val; }));
        sinkDisposers.Add(MinimapSinks.ShowRoomsSink.Subscribe(val => { ShowAllRooms = val; }));
        sinkDisposers.Add(MinimapSinks.ShowSecretsSink.Subscribe(val => { ShowGenericIcons = val; }));
    }

    private void Start()
    {
        compassRenderer = compass.GetComponent<Renderer>();
    }

    void Update()
    {
        // Initialisation waits for a current room because MinimapRoom.RefreshColor reads
        // Level_Controller.CurrentRoom.
        if (!initialized && Level_Controller.CurrentRoom != null)
        {
            Initialize();
        }

        if (!initialized)
        {
            return;
        }

        iconRefreshTimer += Time.deltaTime;
        // Subtracting the interval instead of zeroing keeps the cadence steady. The holders
        // receive this frame's deltaTime, not the accumulated interval.
        if(iconRefreshTimer > iconRefreshTime)
        {
            iconRefreshTimer -= iconRefreshTime;
            foreach(var holder in roomIcons.Values)
                holder.RefreshIcons(Time.deltaTime);
        }

        if (CurrentRoom != null)
        {
            UpdateCameraPosition();

            // Normal mode uses scaled deltaTime. Interactive mode uses the real-time gap since the
            // last Update, so rotation still works when the time scale is zero.
            float ellapsedSeconds = Time.deltaTime;
            if(!isInteractive)
                RotateFollowingCamera();
            else
            {
                ellapsedSeconds = Time.realtimeSinceStartup - prevMoveTime;
                RotateFollowingInput(ellapsedSeconds);
            }

            // Easing runs only until camRotTime reaches camRotationTime; a new target resets
            // camRotTime to 0.
            if (camRotTime < camRotationTime)
            {
                camRotTime += ellapsedSeconds;
                // With camRotationTime 0.1 and 0.05s elapsed, ratio is 0.5 and LerpAngle returns
                // the midpoint along the shorter arc.
                float ratio = camRotTime / camRotationTime;
                if (ratio > 1)
                {
                    ratio = 1;
                }
                else if (ratio < 0)
                {
                    ratio = 0;
                }

                float a = Mathf.LerpAngle(srcAngle, tgtAngle, ratio);
                // The pivot is rotated by the change since last frame, because Rotate is
                // incremental. curAngle is then wrapped into [0,360].
                float diff = a - curAngle;
                curAngle = a;

                if (curAngle > 360.0f)
                {
                    curAngle -= 360.0f;
                }
                else if (curAngle < 0.0f)
                {
                    curAngle += 360.0f;
                }

                cameraPoint.transform.Rotate(Vector3.up, diff);

                // Each icon holder turns about its own room so that its yaw matches the compass's
                // yaw.
                var rot = compass.transform.rotation;
                var ang = rot.eulerAngles;
                float tgt = ang.y;
                foreach (var pair in roomIcons)
                {
                    var room = pair.Key;
                    var icons = pair.Value;
                    float cur = icons.transform.rotation.eulerAngles.y;
                    icons.transform.RotateAround(room.Position, Vector3.up, tgt - cur);
                }
            }
        }
        // This is recorded every frame, even when not interactive, so the first interactive frame
        // measures only one frame.
        prevMoveTime = Time.realtimeSinceStartup;
    }

    private void OnDestroy()
    {
        foreach (var disposer in sinkDisposers)
            disposer.Dispose();
        foreach(var room  in rooms)
        {
            room.Destroy();
        }
        foreach (var door in doors)
        {
            door.Destroy();
        }
    }

    /// <summary>
    /// Reuses the room's own minimap object and reparents it under the root, so its local position
    /// and rotation are relative to the offset.
    /// </summary>
    MinimapRoom CreateMinimapRoom(Room_Controller room)
    {
        var roomObject = room.MinimapRoom;
        roomObject.transform.parent = transform;
        roomObject.transform.localPosition = room.MinimapPosition;
        roomObject.transform.localRotation = room.MinimapRotation;
        var miniRoom = new MinimapRoom(this, room, roomObject);
        CreateRoomIcons(miniRoom);
        return miniRoom;
    }

    void CreateRoomIcons(MinimapRoom minimapRoom)
    {
        var room = minimapRoom.room;
        var minimapIcons = room.MapIcons;

        // Every room gets a player icon; a pickup icon is added only where a spawner is available.
        var holder = UnityEngine.Object.Instantiate(iconsHolder) as IconsHolder;
        holder.Initialize(room);
        holder.AddIcon(playerIcon);
        if(room.HasSpawnerAvailable)
            holder.AddIcon(pickupIcon);
        holder.transform.parent = iconsParent;
        // The holder sits halfway toward the camera offset, faces the camera offset, and is then
        // turned by the pivot's current yaw to match the other holders.
        holder.transform.position = minimapRoom.Position + (cameraOffset * 0.5f);
        holder.transform.LookAt(minimapRoom.Position + cameraOffset);
        holder.transform.RotateAround(minimapRoom.Position, Vector3.up, cameraPoint.transform.rotation.eulerAngles.y);

        roomIcons.Add(minimapRoom, holder);
    }

    MinimapDoor CreateMinimapDoor(Door_Controller door, MinimapRoom minimapRoom)
    {
        // Starts with the open colour. roomTo is null until ConnectDoors, so the constructor does
        // not recolour.
        var blockObject = GameObject.Instantiate(Door) as GameObject;
        blockObject.transform.parent = transform;
        blockObject.transform.localPosition = door.MinimapPosition;
        blockObject.GetComponent<Renderer>().material.color = openDoorColor;
        return new MinimapDoor(this, minimapRoom, null, blockObject, door.corridor);
    }

    /// <summary>
    /// Links each door to the first room whose Room_Controller is the corridor's to side. If no
    /// room matches, roomTo stays null.
    /// </summary>
    void ConnectDoors()
    {
        foreach (var  door in doors)
        {
            foreach (var room in rooms)
            {
                if(door.corridor.to.room == room.room)
                {
                    door.ConnectTo(room);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Recolours only the doors that touch the given room.
    /// </summary>
    void SetDoorsColors(MinimapRoom minimapRoom)
    {
        foreach (var door in doors)
        {
            if (door.roomFrom == minimapRoom || door.roomTo == minimapRoom)
            {
                door.RefreshColor();
            }
        }
    }

    bool isInteractive;
    Coroutine zoomRoutine;
    /// <summary>
    /// Stops any running zoom routine before starting a new one, so only one adjusts the camera at
    /// a time.
    /// </summary>
    public void EnableInteractiveMap()
    {
        isInteractive = true;
        if (zoomRoutine != null)
            StopCoroutine(zoomRoutine);
        zoomRoutine = StartCoroutine(ControlMinimapZoom());
    }
    /// <summary>
    /// Only clears the flag; the running coroutine then leaves its first loop and eases back to
    /// originalZoom.
    /// </summary>
    public void DisableInteractiveMap()
    {
        isInteractive = false;
    }

    float interactiveZoom;
    /// <summary>
    /// Runs on real time. Stick Y is negated, so positive Y shrinks the orthographic size. Input
    /// beyond the 0.1 deadzone moves the target by the sensitivity once per frame, clamped to the
    /// min and max sizes.
    /// </summary>
    System.Collections.IEnumerator ControlMinimapZoom()
    {
        float prevTime = Time.realtimeSinceStartup;
        while (isInteractive)
        {
            float zoomInput = -GameInput.CameraDirection.y;
            if (Mathf.Abs(zoomInput) > 0.1f)
            {
                interactiveZoom += zoomInput * GameInput.cameraYSensitivity;
                interactiveZoom = Mathf.Clamp(interactiveZoom, minOrtographicSize, maxOrtographicSize);
            }

            float ellapsedSeconds = Time.realtimeSinceStartup - prevTime;
            if (!IsZoomAsDesired)
                ModifyZoom(interactiveZoom, ellapsedSeconds);
            // Advancing by the measured amount is the same as setting prevTime to now.
            prevTime += ellapsedSeconds;
            yield return null;
        }
        // After interactive mode ends, keeps stepping until the default zoom is reached.
        while(!IsZoomAsDesired)
        {
            float ellapsedSeconds = Time.realtimeSinceStartup - prevTime;
            ModifyZoom(originalZoom, ellapsedSeconds);
            prevTime += ellapsedSeconds;
            yield return null;
        }
    }
    /// <summary>
    /// Compares against whichever zoom the current mode wants.
    /// </summary>
    bool IsZoomAsDesired
    {
        get
        {
            if (isInteractive)
                return Mathf.Approximately(minimapCamera.orthographicSize, interactiveZoom);
            return Mathf.Approximately(minimapCamera.orthographicSize, originalZoom);
        }
    }
    /// <summary>
    /// Moves at zoomPerSecond without overshooting. Target 12, size 11.9, rate 2 and 0.1s gives dz
    /// 0.2, clamped to 0.1, which lands exactly on the target.
    /// </summary>
    void ModifyZoom(float target, float ellapsedSeconds)
    {
        float diff = target - minimapCamera.orthographicSize;
        float dz = zoomPerSecond * ellapsedSeconds;
        if(diff > 0)
        {
            if (dz > diff)
                dz = diff;
        }
        else if(diff < 0)
        {
            dz = -dz;
            if (dz < diff)
                dz = diff;
        }            
        minimapCamera.orthographicSize += dz;
    }

    /// <summary>
    /// While the point is more than about 0.03 units from the destination (squared 0.001), advance
    /// the slide. With camMovementTime 0.2 and 0.1s elapsed, the ratio is 0.5, which is halfway.
    /// Mathf.Lerp clamps ratios above 1 to the destination, and the next frame resets the origin
    /// and the timer.
    /// </summary>
    void UpdateCameraPosition()
    {
        var toTarget = cameraTarget - cameraTargetDst;
        if (toTarget.sqrMagnitude > 0.001f)
        {
            camMoveTime += Time.deltaTime;
            var ratio = camMoveTime / camMovementTime;
            MoveCameraToTarget(ratio);
        }
        else if(!Mathf.Approximately((cameraTargetOrg - cameraTargetDst).sqrMagnitude, 0))
        {
            cameraTargetOrg = cameraTargetDst;
            camMoveTime = 0;
        }
    }

    void MoveCameraToTarget(float ratio)
    {
        cameraTarget = new Vector3(Mathf.Lerp(cameraTargetOrg.x, cameraTargetDst.x, ratio), Mathf.Lerp(cameraTargetOrg.y, cameraTargetDst.y, ratio), Mathf.Lerp(cameraTargetOrg.z, cameraTargetDst.z, ratio));

        // The compass fades out over the first half of a slide and back in over the second; ratios
        // 0.25 and 0.75 both give alpha 0.5.
        if (compass != null)
        {
            var col = compassRenderer.material.color;
            if(ratio < 0.5f)
                col.a = Mathf.Lerp(1, 0, ratio * 2);
            else
                col.a = Mathf.Lerp(0, 1, (ratio - 0.5f) * 2);
            compassRenderer.material.color = col;
        }

        cameraPoint.transform.position = cameraTarget;
    }

    /// <summary>
    /// Flattens the game camera's forward vector onto XZ and measures its angle from world forward,
    /// signed by which side of X it lies on. A change of more than 0.01 degrees restarts easing
    /// from curAngle.
    /// </summary>
    void RotateFollowingCamera()
    {
        var forward = CameraController.GameCamera.transform.forward;
        var projection = Vector3.Project(forward, Vector3.up);
        var justXZ = forward - projection;

        float a = Vector3.Angle(justXZ, Vector3.forward);

        if (Vector3.Dot(justXZ, Vector3.right) < 0)
        {
            a *= -1;
        }

        if (Mathf.Abs(tgtAngle - a) > 0.01f)
        {
            srcAngle = curAngle;
            tgtAngle = a;
            camRotTime = 0;
        }
    }

    /// <summary>
    /// Stick X beyond 0.1 turns at 120 degrees per second; full deflection for 0.5s adds 60
    /// degrees. tgtAngle is not wrapped, but LerpAngle handles values past 360.
    /// </summary>
    void RotateFollowingInput(float deltaTime)
    {
        var cameraDirection = GameInput.CameraDirection;
        if (Mathf.Abs(cameraDirection.x) > 0.1f)
        {
            srcAngle = curAngle;
            tgtAngle += cameraDirection.x * 120 * deltaTime;
            camRotTime = 0;
        }
    }

    /// <summary>
    /// The Unity bool check skips entries whose Room_Controller has been destroyed.
    /// </summary>
    void EnableIcons(params RoomIcon.Type[] types)
    {
        foreach (var pair in roomIcons)
        {
            if (pair.Key.room)
                pair.Value.EnableIcons(types);
        }
    }

    void DisableIcons(params RoomIcon.Type[] types)
    {
        foreach (var pair in roomIcons)
        {
            if (pair.Key.room)
                pair.Value.DisableIcons(types);
        }
    }

    private class MinimapRoom
    {
        public Room_Controller room;
        GameObject miniRoom;

        Minimap minimap;
        public MinimapRoom(Minimap minimap, Room_Controller room, GameObject miniRoom)
        {
            this.minimap = minimap;
            this.room = room;
            this.miniRoom = miniRoom;
            this.room.OnEntered += onEntered;
            RefreshColor();
        }

        public Vector3 Position { get { return miniRoom.transform.position; } }
        public bool Visited { get { return room.Visited; } }
        public bool Secret { get { return room.Kind == RoomKind.Secret; } }
        public bool Seen { get { return room.Seen; } }
        public bool IsInView { get { return room.InView; } }

        public bool IsCurrent { get { return room.Current; } }
        /// <summary>
        /// Visible when the room is current, visited, or not secret and either seen or ShowAllRooms
        /// is on. An unvisited secret room shows only while in view with ShowGenericIcons on.
        /// </summary>
        public bool Visible { get { return IsCurrent || Visited || (!Secret && (Seen || minimap.ShowAllRooms)) ? true : ((Secret && IsInView && minimap.ShowGenericIcons) ? true : false); } }

        /// <summary>
        /// Unsubscribes, removes and clears its icon holder, then destroys the room object it
        /// reparented.
        /// </summary>
        public void Destroy()
        {
            room.OnEntered -= onEntered;
            if (minimap.roomIcons.ContainsKey(this))
            {
                var holder = minimap.roomIcons[this];
                minimap.roomIcons.Remove(this);
                holder.Clear();
            }
            minimap = null;
            room = null;
            GameObject.Destroy(miniRoom);
            miniRoom = null;
        }

        /// <summary>
        /// The first entry snaps the camera. Later entries set only the destination, so
        /// UpdateCameraPosition slides there. CurrentRoom is set last and triggers the recolour.
        /// </summary>
        public void onEntered()
        {
            if (minimap.CurrentRoom != null)
            {
                minimap.cameraTargetDst = miniRoom.transform.position;
            }
            else
            {
                minimap.cameraTarget = minimap.cameraTargetOrg = minimap.cameraTargetDst = miniRoom.transform.position;
                minimap.camMoveTime = 0;
                minimap.cameraPoint.transform.position = minimap.cameraTarget;
            }
            minimap.CurrentRoom = this;
        }

        public void RefreshColor()
        {
            Color col = Color.white;
            if (IsCurrent)
                col = minimap.currentColor;
            else if (Visited)
                col = minimap.visitedColor;
            else if (Visible)
                col = minimap.seenColor;
            else
                col = minimap.unseenColor;

            // A visible secret room takes the secret RGB but keeps the alpha already chosen.
            if(Secret && Visible)
            {
                var newCol = minimap.secretColor;
                col = new Color(newCol.r, newCol.g, newCol.b, col.a);
            }

            int diffHeight = Level_Controller.CurrentRoom.CalculateHeightDistance(room);
            // The tint applies only when the room is at a different height from the current room
            // and does not overlap it vertically.
            if (diffHeight != 0 && !Level_Controller.CurrentRoom.OverlapsInHeight(room))
            {
                Color heightCol = minimap.heightColorMod;
                float modifier = Mathf.Pow(Mathf.Abs(diffHeight) + 1, -1 ) * 1.5f;
                heightCol *= modifier;
                col *= heightCol;
            }

            miniRoom.GetComponent<Renderer>().material.color = col;
        }
    }

    private class MinimapDoor
    {
        public Corridor_Controller corridor;
        GameObject miniDoor;
        public MinimapRoom roomFrom;
        public MinimapRoom roomTo;

        Minimap minimap;
        /// <summary>
        /// Assigning OnCrossed replaces any previous handler, so this door recolours when its
        /// corridor is crossed.
        /// </summary>
        public MinimapDoor(Minimap minimap, MinimapRoom from, MinimapRoom to, GameObject miniDoor, Corridor_Controller corridor)
        {
            this.minimap = minimap;
            this.roomFrom = from;
            this.roomTo = to;
            this.miniDoor = miniDoor;
            this.corridor = corridor;
            this.corridor.OnCrossed = RefreshColor;
            if (roomFrom != null && roomTo != null)
                RefreshColor();
        }

        public void Destroy()
        {
            corridor.OnCrossed = null;
            roomFrom = null;
            roomTo = null;
            corridor = null;
            GameObject.Destroy(miniDoor);
            miniDoor = null;
        }

        public void ConnectTo(MinimapRoom to)
        {
            roomTo = to;
            if (roomFrom != null && roomTo != null)
                RefreshColor();
        }

        /// <summary>
        /// Open needs both ends unblocked; OpenRatio is that of the less open end.
        /// </summary>
        public bool Open { get { return !corridor.from.isBlocked && !corridor.to.isBlocked; } }
        public float OpenRatio { get { return Mathf.Min(corridor.from.OpenRatio, corridor.to.OpenRatio); } }

        public void RefreshColor()
        {
            Color col = Color.white;
            // Visible when both rooms are visited, or when neither room is secret and either is
            // seen or ShowAllRooms is on. A crossed corridor takes the open colour, otherwise the
            // closed colour.
            bool shouldBeVisible = (roomTo.Visited && roomFrom.Visited) 
                || !roomTo.Secret && !roomFrom.Secret && (roomTo.Seen || roomFrom.Seen || minimap.ShowAllRooms);
            if (shouldBeVisible)
            {
                if (corridor.Crossed)
                    col = minimap.openDoorColor;
                else
                    col = minimap.closedDoorColor;
            }
            else
                col = minimap.unseenColor;

            var currentRoom = Level_Controller.CurrentRoom;
            int diffHeight = currentRoom.CalculateHeightDistance(corridor.from);
            // The height tint uses the corridor's from end and is skipped when the current room is
            // at either end.
            if (currentRoom != roomFrom.room && currentRoom != roomTo.room && diffHeight != 0)
            {
                Color heightCol = minimap.heightColorMod;
                float modifier = Mathf.Pow(Mathf.Abs(diffHeight) + 1, -1) * 1.5f;
                heightCol *= modifier;
                col *= heightCol;
            }

            miniDoor.GetComponent<Renderer>().material.color = col;
        }
    }
}
