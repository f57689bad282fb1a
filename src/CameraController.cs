/*
 * Runs a third-person game camera each frame and holds the game's video settings. Each Update,
 * DoCam picks a CameraState from the player's current state (or a forced one) and lets it compute
 * position, look target and up vector. The position is then pushed out of walls with sphere casts,
 * smoothed with SmoothDamp, and followed by shake and flash-overlay passes; CheckEffects then
 * syncs the post-processing components with static toggles. The static settings are read from and
 * written to a line-based "key:value" video file and applied to resolution, vsync, fullscreen and
 * dynamic resolution. The static accessors and helpers go through _instance, which is set in
 * Awake, so they need a live instance.
 */
using UnityEngine;
using VirtualFiles;
using System;
using System.IO;
using UnityStandardAssets.ImageEffects;
using SimpleRx;
using SimpleRx.Subjects;

using Camera_GUI.GUI.HUD;

using System.Text;

/// <summary>
/// Meant to exist once per scene: Awake overwrites _instance, so the last instance to wake is the
/// one every static member reads and writes.
/// </summary>
public sealed class CameraController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still refers to the destroyed object.
    /// GameCamera, UICamera, DeathCamera, ScreenFlash and SetTempCorrection dereference it without
    /// a null check.
    /// </summary>
    public static CameraController _instance;

    public Antialiasing antialiasing;
    public ColorCorrectionLookup colorCorrector;
    /// <summary>
    /// Built from mainCCtex in Awake like colorCorrector, so it starts with the same grade;
    /// SetTempCorrection rebuilds it from another texture, and CheckEffects enables it in place of
    /// colorCorrector.
    /// </summary>
    public ColorCorrectionLookup tempColorCorrector;
    public Texture2D mainCCtex;
    public EdgeDetection edges;
    public BloomOptimized bloom;
    public ScreenSpaceAmbientOcclusion ambientO;
    public ScreenOverlay flashbangOverlay;
    /// <summary>
    /// Requested resolution read from the settings file; SetResolution replaces it with the last
    /// entry of Screen.resolutions when the pair is not supported.
    /// </summary>
    public static int resolutionH;
    public static int resolutionW;

    /// <summary>
    /// Fed the truncated average FPS every Update; its Enabled flag follows UseDynamicResolution,
    /// and SetResolution resets it whenever an instance exists.
    /// </summary>
    [SerializeField]
    private DynamicResolution dynamicResolution = new DynamicResolution();

    public LayerMask groundLayer;
    public LayerMask playerLayers;
    public LayerMask playerAndEnemyLayers;
    /// <summary>
    /// Colliders carrying this tag are skipped by CheckPosition, CheckAdvancedPosition and
    /// ShakeCamera.
    /// </summary>
    [SerializeField]
    private string ignoredCollisionTag;

    public static bool isWindowed = true;

    public static bool useCC = true;

    private static bool useShadows = true;
    /// <summary>
    /// Seeded with true to match the initial useShadows; the UseShadows setter pushes a value into
    /// it only on a real change.
    /// </summary>
    private static ISubject<bool> shadowsChangedSubject = new BehaviorSubject<bool>(true);

    public static bool useEdges = true;
    public static bool useBloom = true;
    public static bool useAntialiasing = true;
    public static bool useVsync = true;
    public static bool useAmbientOclussion = true;
    public static bool useTempCorrection = false;
    private static bool useDynamicResolution = false;
    /// <summary>
    /// Zero means "not forced": ForceResolution needs both sizes non-zero, and only then does
    /// SaveCameraSettings write the entry.
    /// </summary>
    public static int forceResolutionWidth = 0;
    public static int forceResolutionHeight = 0;
    /// <summary>
    /// When the wall-corrected camera ends up closer than this to the player, DoCam shifts it by
    /// this distance and sets the near clip plane to half of it (0.15 with the default 0.3).
    /// </summary>
    public static float minimum_cameraDistance = 0.3f;
    /// <summary>
    /// Radius of the sphere cast in CheckPosition, and the gap left between the camera and the
    /// surface it hits.
    /// </summary>
    public static float cameraWallDistance = 0.15f;

    public static float previousDistance;
    public static float currentDistance;

    private bool isClipped = false;
    private float clippedTime = 0f;

    /// <summary>
    /// Number of living enemy colliders within combatCameraRadious of the player, recounted by
    /// CheckCombatCamera at the start of every DoCam.
    /// </summary>
    public static float numberTargets = 0;

    /// <summary>
    /// Value of the player state's camera_State; SelectState maps each value to one of the
    /// CameraState fields below, and CUSTOM maps to the player state's own custom_Camera_State.
    /// </summary>
    public enum CameraStates { STANDARD, RUNNING, AIR, FIXED, DEATH ,CUSTOM};

    public CameraState standard_CameraState;
    public CameraState running_CameraState;
    public CameraState air_cameraState;
    public CameraState fixed_cameraState;
    public CameraState death_cameraState;

    /// <summary>
    /// Must be assigned for DoCam to run, and must be non-null whenever SelectState switches, since
    /// EndState is called on it first.
    /// </summary>
    public CameraState currentCameraState;

    /// <summary>
    /// SmoothDamp velocities carried from frame to frame; SnapState zeroes them so the next
    /// smoothing starts from rest.
    /// </summary>
    private Vector3 positionVelocity = Vector3.zero;
    private Vector3 targetVelocity = Vector3.zero;
    /// <summary>
    /// Smoothed look-at point; DoCam aims the camera from its own position toward this point, not
    /// toward the state's raw target.
    /// </summary>
    private Vector3 currentTarget = Vector3.zero;
    /// <summary>
    /// Radius of the overlap sphere around the player that CheckCombatCamera uses.
    /// </summary>
    private float combatCameraRadious = 20f;
    /// <summary>
    /// While true, ShakeCamera jitters the camera by up to shakeIntensity each frame, scaled down
    /// near walls within shakeWallDistance; shakeVibration times deltaTime is the Lerp factor
    /// toward the jittered point.
    /// </summary>
    public bool isShaking;
    public float shakeIntensity = 0.15f;
    public float shakeVibration = 10f;
    public float shakeWallDistance = 0.15f;
    public Vector3 closestShakePoint = Vector3.zero;


    

    /// <summary>
    /// While forced, SelectState ignores the player's state and switches to forcedState instead.
    /// </summary>
    private bool forced = false;
    private CameraState forcedState = null;

	[SerializeField]
	private Camera gameCamera;

	/// <summary>
	/// Reads through _instance, so it throws when no controller is alive.
	/// </summary>
	public static Camera GameCamera
	{
		get { return _instance.gameCamera; }
	}

	[SerializeField]
	private Camera uiCamera;

	public static Camera UICamera
	{
		get { return _instance.uiCamera; }
	}

	[SerializeField]
	private Camera deathCamera;

	public static Camera DeathCamera
	{
		get { return _instance.deathCamera; }
	}

	/// <summary>
	/// Looked up with FindObjectOfType on the first Update that finds it null, then cached.
	/// </summary>
	private HUDFPSCounter fpsCounter;

    /// <summary>
    /// maxtime is the flash length for a source dead ahead; maxDistance is the range at which the
    /// distance factor of a flash falls to zero.
    /// </summary>
    public float maxtime = 7f;
    public float maxDistance = 20f;
    float flashTime=0f;
    float flashTimer=0f;
    bool flashing = false;
    protected float intensity = 1f;
    public bool canBeFlashed=true;
    /// <summary>
    /// Sampled with the remaining fraction of the flash, going from 1 at the start down to 0 at the
    /// end.
    /// </summary>
    public AnimationCurve flashIntensity;

    public LayerMask enemyLayers;

    public static bool enemiesClose = false;

    /// <summary>
    /// Sphere radius and wall gap used only by CheckAdvancedPosition, larger than
    /// cameraWallDistance.
    /// </summary>
    private float advanced_cameraWallDistance = 0.25f;

    /// <summary>
    /// The setter compares before assigning, so reloading an unchanged settings file sends no
    /// notification to WhenShadowsChanged subscribers.
    /// </summary>
    public static bool UseShadows
    {
        get { return useShadows; }
        set
        {
            if (value != useShadows)
            {
                useShadows = value;
                shadowsChangedSubject.OnNext(useShadows);
            }
        }
    }

    public static SimpleRx.IObservable<bool> WhenShadowsChanged
    {
        get { return shadowsChangedSubject; }
    }

    /// <summary>
    /// Always stores the static flag, but pushes it into dynamicResolution only when an instance
    /// exists.
    /// </summary>
    public static bool UseDynamicResolution
    {
        get { return useDynamicResolution; }
        set
        {
            useDynamicResolution = value;
            if (_instance)
            {
                _instance.dynamicResolution.Enabled = useDynamicResolution;
            }
        }
    }

    /// <summary>
    /// True only when both forced sizes are non-zero; a forced 1280 by 0 counts as not forced.
    /// </summary>
    public static bool ForceResolution
    {
        get { return forceResolutionWidth != 0 && forceResolutionHeight != 0; }
    }

    /// <summary>
    /// Registers the singleton and sets waterY very low, which leaves DoCam's water clamp inactive
    /// unless that value is changed.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        Water_Particles.waterY = -1000000;
        // Both correctors are converted from the same texture here, so switching to
        // tempColorCorrector before SetTempCorrection shows no change in grade.
        colorCorrector.Convert(mainCCtex, string.Empty);
        tempColorCorrector.Convert(mainCCtex, string.Empty);
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Forces the state and switches to it at once through SelectState's forced branch. Zeroing
    /// both velocities stops any momentum from the old state from carrying into the next
    /// SmoothDamp.
    /// </summary>
    public void SnapState(CameraState st)
    {
        forced = true;
        forcedState = st;
        SelectState();
        positionVelocity = Vector3.zero;
        targetVelocity = Vector3.zero;
    }

    /// <summary>
    /// Only records the request; the switch happens at the next SelectState call inside DoCam, one
    /// frame later at most.
    /// </summary>
    public void SetState(CameraState st)
    {
        forced = true;
        forcedState = st;
    }
    /// <summary>
    /// Returns selection to the player's state and applies it at once, calling EndState on the
    /// forced state if the player's state maps elsewhere.
    /// </summary>
    public void ReleaseState()
    {
        forced = false;
        forcedState = null;
        SelectState();
    }

    /// <summary>
    /// When assumeNewVector is set, CameraState.currentVector, a static shared by all states,
    /// becomes the unit direction from the camera toward the player, taken after the release.
    /// </summary>
    public void ReleaseState(bool assumeNewVector)
    {
        if(assumeNewVector)
        {
            ReleaseState();
            CameraState.currentVector = -(GameCamera.transform.position - Level_Controller.player.transform.position).normalized;
        }
        else
        {
            ReleaseState();
        }
    }

    float airTime = 0f;
    /// <summary>
    /// An AIR camera state is only entered after more than airTransition seconds spent in AIR;
    /// every other branch of SelectState zeroes airTime, so short hops never switch.
    /// </summary>
    float airTransition = 0.2f;
    /// <summary>
    /// Moves the camera first, then syncs effect toggles, so flags changed this frame apply to this
    /// frame's render.
    /// </summary>
    void Update()
    {
		DoCam();
		CheckEffects();

		if (fpsCounter == null)
		{
			fpsCounter = FindObjectOfType<HUDFPSCounter>();
		}
        // FPS average is truncated to int before it reaches dynamicResolution, so 59.9 counts as
        // 59.
        dynamicResolution.Update((int) fpsCounter.ImmediateFPSAverage);
    }

    /// <summary>
    /// Does nothing without a player or a current state. The CameraState calls run in a fixed order
    /// (input, gravity, target, position) because later steps read what earlier ones set, and the
    /// results are read from camera_position, camera_target and camera_gravity.
    /// </summary>
    public void DoCam()
    {
        if (Level_Controller.player && currentCameraState )
        {
            // Runs before SelectState so that the enemy count and enemiesClose are current when
            // the chosen state updates.
            CheckCombatCamera();
            SelectState();
            currentCameraState.UpdateInput();
            currentCameraState.SetGravity();
            currentCameraState.SetTarget();
            currentCameraState.SetPosition();
            currentCameraState.current_Time += Time.deltaTime;

            Vector3 cameraPosition = currentCameraState.camera_position;
            Vector3 cameraTarget = currentCameraState.camera_target;

            Vector3 cameraGravity = currentCameraState.camera_gravity;

            // Wall handling runs only for states that ask for it; otherwise the state's position
            // is smoothed toward unchanged.
            if (currentCameraState.checkCollision)
            {
                if (currentCameraState.advancedEnvironmentCompensation)
                {
                    // Element 0 is the corrected position and element 1 is always the target that
                    // was passed in, so the target does not move here.
                    Vector3[] a = CheckAdvancedPosition(cameraTarget, cameraPosition);
                    cameraPosition = a[0];
                    cameraTarget = a[1];
                }
                else
                {
                    cameraPosition = CheckPosition(cameraTarget, cameraPosition);
                }

                Vector3 distanceFromPlayer = Level_Controller.player.transform.position - cameraPosition;
                // Too close to the player: the push direction is taken from the state's
                // uncorrected position relative to the player, with its component along
                // gravityVector removed, so the push lies in the plane perpendicular to gravity.
                if (distanceFromPlayer.magnitude < minimum_cameraDistance)
                {
                    Vector3 newP = cameraPosition;

                    // Example: desired position 2 units behind and 1 above the player with gravity
                    // along y gives the horizontal vector (0, 0, -2), normalized to length 1 and
                    // scaled to 0.3.
                    newP = currentCameraState.camera_position - Level_Controller.player.transform.position - Vector3.Project(currentCameraState.camera_position - Level_Controller.player.transform.position, Level_Controller.player.gravityVector);
                    newP.Normalize();
                    newP *= minimum_cameraDistance;
                    newP = cameraPosition + newP;

                    // Halves the near plane so geometry this close is not clipped away.
                    GameCamera.nearClipPlane = minimum_cameraDistance - minimum_cameraDistance/2;

                    cameraPosition = newP;
                }

                // Offset from camera to player with its gravity component removed; when it points
                // more than 90 degrees away from the camera's current forward, the camera is on
                // the far side of the player.
                Vector3 projectedForward = Level_Controller.player.transform.position - cameraPosition - Vector3.Project(Level_Controller.player.transform.position - cameraPosition, Level_Controller.player.gravityVector);
                if (Vector3.Angle(projectedForward, this.transform.forward) > 90)
                {
                    projectedForward = -projectedForward;
                    // Adds twice the reversed offset, tripling the horizontal distance from the
                    // player: an offset of 1 unit becomes 3 units on the same side.
                    cameraPosition = cameraPosition + 2 * projectedForward;
                }


            }
            

            // Frame time is divided by this scale so the smoothing does not slow down with it: at
            // 0.5, a 0.01 s frame counts as 0.02 s.
            float oldTimeScale = TimeWrapper.ModifiedTimeScale;

            // SmoothDamp keeps positionVelocity across frames; interpolator is the approximate
            // time to reach the target position.
            transform.position = Vector3.SmoothDamp(transform.position, cameraPosition, ref positionVelocity, currentCameraState.interpolator, Mathf.Infinity, Time.deltaTime * 1 / oldTimeScale);

            var t = transform.position;

            // Keeps the camera at least 0.5 units above waterY.
            if(t.y< Water_Particles.waterY + 0.5f)
            {
                transform.position = new Vector3(transform.position.x, Water_Particles.waterY + 0.5f, transform.position.z);
            }

            // The target is smoothed separately with the same interpolator, so aim and position
            // settle at similar rates.
            currentTarget = Vector3.SmoothDamp(currentTarget, cameraTarget, ref targetVelocity, currentCameraState.interpolator, Mathf.Infinity, Time.deltaTime * 1 / oldTimeScale);

            cameraTarget = currentTarget - transform.position;
            cameraTarget.Normalize();

            // OrthoNormalize makes the up vector perpendicular to the view direction, so
            // LookRotation gets a valid basis.
            Vector3.OrthoNormalize(ref cameraTarget, ref cameraGravity);
            // Quaternion.Lerp clamps its factor to 0..1, so a rotation speed at or above the time
            // scale snaps the rotation in one frame.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(cameraTarget, cameraGravity), currentCameraState.cameraRotationSpeed / oldTimeScale);

            // Shake runs after smoothing and offsets the final position; the next frame's
            // SmoothDamp starts from the shaken position.
            ShakeCamera();
            DoFlashBang();
        }
    }

    /// <summary>
    /// Ignored when flashing is disabled or ground blocks the line to the camera. A new flash
    /// restarts the timer and replaces any running one.
    /// </summary>
    public static void ScreenFlash(Vector3 position)
    {
        if (_instance.canBeFlashed && !Physics.Linecast(position, _instance.transform.position, _instance.groundLayer))
        {
            _instance.flashTimer = 0;
            _instance.flashing = true;
            // Angle factor: with a fieldOfView of 60 and a source 30 degrees off forward, sin(pi/2
            // times 0.5) is about 0.707, giving about 4.95 s at maxtime 7; at 60 degrees or more
            // the factor is 0.
            float angle = Vector3.Angle(_instance.transform.forward, position - _instance.transform.position);
            angle = Mathf.Sin(Mathf.PI * .5f * Mathf.Clamp01(1 - angle / _instance.GetComponent<Camera>().fieldOfView));
            _instance.flashTime = _instance.maxtime * angle;

            float distance = Vector3.Distance(_instance.transform.position, position);
            // Distance factor: 10 units away with maxDistance 20 gives about 0.707; beyond
            // maxDistance it is 0.
            distance = Mathf.Sin(Mathf.PI * .5f * Mathf.Clamp01(1f - (distance / _instance.maxDistance)));

            // Intensity therefore ranges from 0.6 for a far source to 1.6 for one at the camera.
            _instance.intensity = distance + 0.6f;
        }
    }

    /// <summary>
    /// Enables the overlay only while a flash is active and disables it every other frame, so
    /// nothing else keeps it on.
    /// </summary>
    public void DoFlashBang()
    {
        if (flashing)
        {
            flashbangOverlay.enabled = true;
            flashTimer += Time.deltaTime;
            // The curve input falls from 1 to 0 as flashTimer approaches flashTime, and the result
            // is scaled by the intensity captured in ScreenFlash.
            flashbangOverlay.intensity = intensity * flashIntensity.Evaluate(Mathf.Max(0, (flashTime - flashTimer) / flashTime));
            // The flash ends on the first frame after the timer passes its duration, and both
            // timers are reset for the next flash.
            if (flashTimer > flashTime)
            {
                flashing = false;
                flashTime = 0f;
                flashTimer = 0f;
            }
        }
        else
        {
            flashbangOverlay.enabled = false;
        }
    }

    /// <summary>
    /// Finds the nearest non-ignored ground surface within shakeWallDistance and reduces the shake
    /// amplitude in proportion, so the jitter does not push the camera through walls.
    /// </summary>
    public void ShakeCamera()
    {
        if (isShaking)
        {
            // shortest starts at the full wall distance, so with no nearby wall the multiplier is
            // 1.
            Collider[] cols = Physics.OverlapSphere(transform.position, shakeWallDistance, groundLayer);

            float shortest = shakeWallDistance;

            foreach (Collider c in cols)
            {
                if (c.gameObject.tag != ignoredCollisionTag)
                {
                    RaycastHit hit = new RaycastHit();
                    Ray r = new Ray();
                    // Each ray is cast toward the collider's transform position rather than its
                    // nearest surface point, and only hits within shakeWallDistance count.
                    r.direction = c.transform.position - transform.position;
                    r.origin = transform.position;

                    if (c.Raycast(r, out hit, shakeWallDistance))
                    {
                        if (hit.distance < shortest)
                        {
                            shortest = hit.distance;
                        }
                    }
                }
            }

            // Example: a wall 0.05 away with shakeWallDistance 0.15 gives a multiplier of 1/3, so
            // the jitter radius drops from 0.15 to 0.05.
            float multiplier = Mathf.Clamp01(shortest / shakeWallDistance);

            Vector3 pos = transform.position + UnityEngine.Random.insideUnitSphere * shakeIntensity * multiplier;
            transform.position = Vector3.Lerp(transform.position, pos, shakeVibration * Time.deltaTime);

        }
    }

    /// <summary>
    /// Sphere-casts from the target toward the desired camera position and returns a point just off
    /// the first wall in between, or the desired position unchanged when nothing qualifies.
    /// </summary>
    public Vector3 CheckPosition(Vector3 beggining, Vector3 end)
    {
        Vector3 direction = end - beggining;
        direction.Normalize();

        // The cast starts two radii behind the target (0.3 with radius 0.15) and runs the full
        // target-to-camera length, so it stops two radii short of the desired position.
        RaycastHit[] hits = Physics.SphereCastAll(beggining - direction * cameraWallDistance*2, cameraWallDistance, direction, (beggining - end).magnitude, groundLayer);
        // SphereCastAll results are unordered, so they are sorted nearest first before the first
        // usable hit is taken.
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

        for (int i = 0; i < hits.Length; i++)
        {
            // Hits below 0.01 are skipped, which includes colliders already overlapping the sphere
            // at its start, for which SphereCastAll reports a distance of 0.
            if (hits[i].distance < 0.01f)
            {
                continue;
            }

            if (hits[i].collider.gameObject.tag == ignoredCollisionTag)
            {
                continue ;
            }

            Vector3 normal = hits[i].normal;
            normal.Normalize();
            normal *= cameraWallDistance;

            // Takes the nearest remaining hit and places the camera one wall distance off that
            // surface along its normal.
            Vector3 checked_pos = hits[i].point + normal;

            return checked_pos;
        }

        return end;

    }

    /// <summary>
    /// Same cast as CheckPosition with the larger advanced radius. When the camera is above the
    /// target, it also lifts the corrected point, with that lift checked against walls through
    /// CheckPosition. It returns the position in element 0 and the unchanged target in element 1.
    /// </summary>
    public Vector3[] CheckAdvancedPosition(Vector3 beggining, Vector3 end)
    {
        Vector3 direction = end - beggining;
        direction.Normalize();

        Vector3[] v = new Vector3[2];
        v[0] = end;
        v[1] = beggining;

        // Without a usable hit, v keeps the original end and beggining, so the camera goes to the
        // state's desired position.
        RaycastHit[] hits = Physics.SphereCastAll(beggining - direction * advanced_cameraWallDistance * 2, advanced_cameraWallDistance, direction, (beggining - end).magnitude, groundLayer);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].distance < 0.01f)
            {
                continue;
            }

            if (hits[i].collider.gameObject.tag == ignoredCollisionTag)
            {
                continue;
            }

            Vector3 normal = hits[i].normal;
            normal.Normalize();
            normal *= advanced_cameraWallDistance;

            Vector3 checked_pos = hits[i].point + normal;

            // Camera above the target (direction.y > 0): raise the point by one sixth of the
            // distance it was pulled in. Example: a total distance of 6 with the corrected point 3
            // from the target gives a 0.5 rise.
            if (direction.y > 0)
            {
                // CheckPosition here uses the smaller cameraWallDistance radius, and can shorten
                // the rise if a ceiling is in the way.
                v[0] = CheckPosition(checked_pos, checked_pos + Vector3.up * ((beggining-end).magnitude-(beggining-checked_pos).magnitude)/6);
            }
            else
            {
                v[0] = checked_pos;
            }

            return v;
        }

        return v;

    }

    /// <summary>
    /// Resets enemiesClose and numberTargets, then counts every overlapping collider on an enemy
    /// layer whose object has an Enemy_CharacterController with health above zero.
    /// </summary>
    public void CheckCombatCamera()
    {
        enemiesClose = false;

        Collider[] cols = Physics.OverlapSphere(Level_Controller.player.transform.position, combatCameraRadious, enemyLayers);

        numberTargets = 0;
       
            foreach(Collider c in cols)
        {
            // The component is looked up per collider, so each qualifying collider adds one to the
            // count.
            if(c.gameObject.GetComponent<Enemy_CharacterController>() && c.gameObject.GetComponent<Enemy_CharacterController>().currentHealth > 0)
            {
                numberTargets++;
                enemiesClose = true;
            }
        }
        
        
    }

    /// <summary>
    /// Maps the player's camera_State to a CameraState and switches only when it differs from the
    /// current one: EndState on the old state, assignment, a current_Time reset and Initialize on
    /// the new state.
    /// </summary>
    public void SelectState()
    {

        if (!forced && Level_Controller.player)
        {
            switch (Level_Controller.player.currentState.camera_State)
            {
                case CameraStates.STANDARD:

                    // Re-entering the state already active does nothing, so Initialize is not
                    // re-run every frame.
                    if (currentCameraState != standard_CameraState)
                    {
                        currentCameraState.EndState();
                        currentCameraState = standard_CameraState;
                        currentCameraState.Initialize();
                        // Here current_Time is zeroed after Initialize, while the other branches
                        // zero it before Initialize.
                        currentCameraState.current_Time = 0f;
                    }

                    airTime = 0;

                    break;


                case CameraStates.RUNNING:

                    if (currentCameraState != running_CameraState)
                    {
                        currentCameraState.EndState();
                        currentCameraState = running_CameraState;
                        currentCameraState.current_Time = 0f;
                        currentCameraState.Initialize();
                    }

                    airTime = 0;

                    break;

                // airTime accumulates only while the player stays in AIR; at 60 fps the switch
                // comes on about the 13th frame, once airTime exceeds 0.2.
                case CameraStates.AIR:

                    airTime += Time.deltaTime;

                    // Until then the previous state keeps running, for example the running camera
                    // through the start of a jump.
                    if (currentCameraState != air_cameraState && airTime > airTransition)
                    {
                        currentCameraState.EndState();
                        currentCameraState = air_cameraState;
                        currentCameraState.current_Time = 0f;
                        currentCameraState.Initialize();
                    }

                    break;

                case CameraStates.FIXED:

                    if (currentCameraState != fixed_cameraState)
                    {
                        currentCameraState.EndState();
                        currentCameraState = fixed_cameraState;
                        currentCameraState.current_Time = 0f;
                        currentCameraState.Initialize();
                    }

                    airTime = 0;

                    break;

                case CameraStates.DEATH:

                    if (currentCameraState != death_cameraState)
                    {
                        currentCameraState.EndState();
                        currentCameraState = death_cameraState;
                        currentCameraState.current_Time = 0f;
                        currentCameraState.Initialize();
                    }

                    airTime = 0;

                    break;

                // A null custom state leaves the current state in place while still resetting
                // airTime.
                case CameraStates.CUSTOM:

                    if (Level_Controller.player.currentState.custom_Camera_State && currentCameraState != Level_Controller.player.currentState.custom_Camera_State)
                    {
                        currentCameraState.EndState();
                        currentCameraState = Level_Controller.player.currentState.custom_Camera_State;
                        currentCameraState.current_Time = 0f;
                        currentCameraState.Initialize();
                    }

                    airTime = 0;

                    break;
            }
        }
        else
        {
            // Also taken when there is no player; a null forcedState keeps the current state.
            if (forcedState != null && currentCameraState != forcedState)
            {
                currentCameraState.EndState();
                currentCameraState = forcedState;
                currentCameraState.current_Time = 0f;
                currentCameraState.Initialize();
            }

            airTime = 0;
        }
    }

    /// <summary>
    /// Syncs component enabled flags with the static toggles every frame. The two color correctors
    /// are assigned unconditionally; the other effects are written only when their flag and
    /// component disagree.
    /// </summary>
    public void CheckEffects()
    {
        if (useCC)
        {
            colorCorrector.enabled = true;
        }
        else
        {
            colorCorrector.enabled = false;
        }

        if (useTempCorrection)
        {
            tempColorCorrector.enabled = true;
        }
        else
        {
            tempColorCorrector.enabled = false;
        }


        // useEdges and the other effect flags are public statics, so settings code can flip them
        // at any time and the change shows on the next Update.
        if (!edges.enabled && useEdges)
        {
            edges.enabled = true;
        }
        else if (edges.enabled && !useEdges)
        {
            edges.enabled = false;
        }

        if (!bloom.enabled && useBloom)
        {
            bloom.enabled = true;
        }
        else if (bloom.enabled && !useBloom)
        {
            bloom.enabled = false;
        }

        if (!ambientO.enabled && useAmbientOclussion)
        {
            ambientO.enabled = true;
        }
        else if (ambientO.enabled && !useAmbientOclussion)
        {
            ambientO.enabled = false;
        }

        if(!antialiasing.enabled && useAntialiasing)
        {
            antialiasing.enabled = true;
        }
        else if(antialiasing.enabled && !useAntialiasing)
        {
            antialiasing.enabled = false;
        }
    }

    /// <summary>
    /// Switches from the main grade to one built from the given texture; the component switch takes
    /// effect at the next CheckEffects, and conversion is skipped when the temp corrector is
    /// missing.
    /// </summary>
    public static void SetTempCorrection(Texture2D texture)
    {
        useTempCorrection = true;
        useCC = false;
        var tempCorrector = _instance.tempColorCorrector;
        if(tempCorrector)
        {
            tempCorrector.Convert(texture, string.Empty);
        }
    }

    /// <summary>
    /// Flips the flags back without rebuilding tempColorCorrector, which keeps its last converted
    /// texture.
    /// </summary>
    public static void SetOriginalCorrection()
    {
        useTempCorrection = false;
        useCC = true;
    }

    /// <summary>
    /// Fallback chain: a missing custom file goes straight to defaults; a parse failure tries the
    /// backup; a failed or missing backup goes to defaults; a failure in the defaults is only
    /// logged.
    /// </summary>
    public static void LoadCameraSettings()
    {
        var fileProvider = FileProvider.Instance;

        // ExistsCustomFile is checked first, so a missing custom file never reaches the backup
        // path.
        if (!fileProvider.ExistsCustomFile(DataFile.Video))
        {
            LoadDefaultCameraSettings(fileProvider);
            return;
        }

        try
        {
            LoadCameraSettings(fileProvider.GetCustomFile(DataFile.Video).Contents);
        }
        catch
        {
            Debug.LogError("Error loading video settings. Trying to load backup.");
            // Values parsed before the failing line stay assigned, and the backup overwrites only
            // the keys it contains.
            LoadBackupVideoSettings(fileProvider);
        }
    }

    /// <summary>
    /// Same parse as the primary file, applied to the backup text.
    /// </summary>
    private static void LoadBackupVideoSettings(IFileProvider fileProvider)
    {
        var file = fileProvider.GetCustomFile(DataFile.Video);
        if (file.HasBackup)
        {
            try
            {
                LoadCameraSettings(file.Backup);
            }
            catch
            {
                Debug.LogError("Error loading video settings backup. Loading defaults.");
                LoadDefaultCameraSettings(fileProvider);
            }
        }
        else
        {
            Debug.LogError("No backup for video settings. Loading defaults.");
            LoadDefaultCameraSettings(fileProvider);
        }
    }

    /// <summary>
    /// Last step of the chain; exceptions end here and are logged with their message, not rethrown.
    /// </summary>
    private static void LoadDefaultCameraSettings(IFileProvider fileProvider)
    {
        try
        {
            LoadCameraSettings(fileProvider.GetDefaultFile(DataFile.Video).Contents);
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading default video settings:" + Environment.NewLine + e.Message);
        }
    }

    /// <summary>
    /// Parses "key:value" lines into the static settings, then applies resolution, dynamic
    /// resolution, vsync and fullscreen. Bad numbers or booleans, or a forced resolution without an
    /// 'x', throw to the caller, which falls back.
    /// </summary>
    private static void LoadCameraSettings(string text)
    {
        bool useDynCam = false;
        //parse file
        using (new InvariantCulture())
        {

            // Both Unix and Windows line endings are accepted, and blank lines are dropped.
            string[] lines = text.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] entry = line.Split(':');
                // A line needs exactly one colon: "vsync:True" is parsed, while "vsync" or "a:b:c"
                // is logged and skipped.
                if (entry.Length != 2)
                {
                    Debug.LogWarning("Ignoring incorrect video entry '" + line + "'");
                    continue;
                }
                switch (entry[0])
                {
                    case "resolutionWidth":
                        resolutionW = int.Parse(entry[1]);
                        break;
                    case "resolutionHeight":
                        resolutionH = int.Parse(entry[1]);
                        break;
                    case "windowed":
                        isWindowed = bool.Parse(entry[1]);
                        break;
                    case "shadows":
                        UseShadows = bool.Parse(entry[1]);
                        break;
                    case "vsync":
                        useVsync = bool.Parse(entry[1]);
                        break;
                    case "antialiasing":
                        useAntialiasing = bool.Parse(entry[1]);
                        break;
                    case "bloom":
                        useBloom = bool.Parse(entry[1]);
                        break;
                    case "ambientOcclussion":
                        useAmbientOclussion = bool.Parse(entry[1]);
                        break;
                    case "dynamicResolution":
                        useDynCam = bool.Parse(entry[1]);
                        break;
                    case "forceResolution":
                        // "1280x720" gives a forced width of 1280 and height of 720; a value with
                        // no 'x' throws IndexOutOfRangeException.
                        string[] forcedRes = entry[1].Split('x');
                        forceResolutionWidth = int.Parse(forcedRes[0]);
                        forceResolutionHeight = int.Parse(forcedRes[1]);
                        break;
                    default:
                        Debug.LogWarning("Ignoring unknown video entry '" + line + "'");
                        break;
                }
            }
        }

        // Resolution is applied before dynamic resolution is enabled, because SetResolution resets
        // dynamicResolution.
        SetResolution();
        // The parsed value is held in a local during the loop, so dynamic resolution is switched
        // only once, after resolution is applied.
        UseDynamicResolution = useDynCam;
        // vsync and fullscreen are written only when they differ from the current values, so an
        // unchanged file triggers no display changes.
        bool currVsyncValue = QualitySettings.vSyncCount != 0;
        if (currVsyncValue != useVsync)
        {
            QualitySettings.vSyncCount = useVsync ? 1 : 0;
        }
		bool isFullScreen = !isWindowed;
        if (Screen.fullScreen != isFullScreen)
        {
            Screen.fullScreen = isFullScreen;
        }
    }

    /// <summary>
    /// Writes every setting as "key:value" lines with the same keys LoadCameraSettings reads;
    /// booleans are written with bool's own ToString, which bool.Parse reads back.
    /// </summary>
    public static void SaveCameraSettings()
    {
        const string RESOLUTION_W = "resolutionWidth";
        const string RESOLUTION_H = "resolutionHeight";
        const string WINDOWED = "windowed";
        const string SHADOWS = "shadows";
        const string VSYNC = "vsync";
        const string AA = "antialiasing";
        const string BLOOM = "bloom";
        const string AO = "ambientOcclussion";
        const string DYN_CAM = "dynamicResolution";
        const string FORCED_RESOLUTION = "forceResolution";
            
        var text = new StringBuilder();
        using (new InvariantCulture())
        {
            text.AppendLine(string.Format("{0}:{1}", RESOLUTION_W, resolutionW));
            text.AppendLine(string.Format("{0}:{1}", RESOLUTION_H, resolutionH));
            text.AppendLine(string.Format("{0}:{1}", WINDOWED, isWindowed));
            text.AppendLine(string.Format("{0}:{1}", SHADOWS, UseShadows));
            text.AppendLine(string.Format("{0}:{1}", VSYNC, useVsync));
            text.AppendLine(string.Format("{0}:{1}", AA, useAntialiasing));
            text.AppendLine(string.Format("{0}:{1}", BLOOM, useBloom));
            text.AppendLine(string.Format("{0}:{1}", AO, useAmbientOclussion));
            text.AppendLine(string.Format("{0}:{1}", DYN_CAM, UseDynamicResolution));
            // Left out when not forced, so loading that file keeps whatever forced values are
            // already in memory.
            if (ForceResolution)
            {
                text.AppendLine(string.Format("{0}:{1}", FORCED_RESOLUTION, forceResolutionWidth + "x" + forceResolutionHeight));
            }
        }
        // Replaces the whole custom video file with the new text.
        FileProvider.Instance.GetCustomFile(DataFile.Video).ModifyContents(text.ToString());
    }
    
    /// <summary>
    /// Makes sure the requested size is in Screen.resolutions, falling back to the list's last
    /// entry, then applies it only if it differs from the current resolution. Returns whether the
    /// requested size was supported.
    /// </summary>
    static bool SetResolution()
    {
        bool resolutionExists = false;
        var resolutions = Screen.resolutions;
        // Without any resolution data, nothing is applied and dynamicResolution is not reset.
        if (Screen.resolutions == null || Screen.resolutions.Length == 0)
        {
            Debug.LogWarning("No resolution information available.");
            return false;
        }

        foreach (var res in resolutions)
        {
            if (res.width == resolutionW && res.height == resolutionH)
            {
                resolutionExists = true;
                break;
            }
        }
        if (!resolutionExists)
        {
            // The fallback also overwrites resolutionW and resolutionH, so the next
            // SaveCameraSettings stores the fallback size.
            var lastResolution = resolutions[resolutions.Length - 1];
            Debug.LogWarning("Selected resolution " + resolutionW + "x" + resolutionH + " is not among the available " +resolutions.Length+" resolutions.");
            resolutionW = lastResolution.width;
            resolutionH = lastResolution.height;
        }


        var currResolution = Screen.currentResolution;

        // Fullscreen follows isWindowed, so LoadCameraSettings must parse the windowed entry
        // before calling this.
        if (currResolution.width != resolutionW || currResolution.height != resolutionH)
        {
            Debug.Log("Setting resolution " + resolutionW + "x" + resolutionH);
            Screen.SetResolution(resolutionW, resolutionH, !isWindowed);
        }

        // Called from static loading code that may run before any instance exists, hence the
        // check.
        if (_instance)
        {
            _instance.dynamicResolution.Reset();
        }

        return resolutionExists;
    }

    /// <summary>
    /// Saves a PNG under a subfolder of the user's Pictures folder, creating it if needed, with a
    /// name built from a base name and a timestamp.
    /// </summary>
    public static void CaptureScreenshot()
    {
        string basePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/HeartnSlash";
        if (!Directory.Exists(basePath))
        {
            Directory.CreateDirectory(basePath);
        }
        const string baseName = "heartnslash";
        var now = DateTime.Now;
        // Timestamp is the year, two-digit month and day, an underscore, then hour, minute and
        // second, so names sort by capture time.
        string dateTimePart = string.Format("{0}{1:00}{2:00}_{3:00}{4:00}{5:00}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        int index = 0;
        const string extension = "png";

        string filename = string.Format("{0}/{1}_{2}.{3}", basePath, baseName, dateTimePart, extension);
        // A taken name gets a counter suffix: a second capture within the same second becomes
        // "...-1", then "-2".
        while (File.Exists(filename))
        {
            ++index;
            filename = string.Format("{0}/{1}_{2}-{3}.{4}", basePath, baseName, dateTimePart, index, extension);
        }

        Application.CaptureScreenshot(filename);
        Debug.Log("Captured screenshot to '" + filename + "'");
    }

    /// <summary>
    /// Maps a world point to UI camera pixels, so HUD elements line up with the world even when the
    /// two cameras differ in pixel size; z keeps the game camera depth.
    /// </summary>
    public static Vector3 WorldToScreenPoint(Vector3 worldPosition)
	{
		var p = GameCamera.WorldToScreenPoint(worldPosition);

		float w = GameCamera.pixelWidth;
		float h = GameCamera.pixelHeight;
		// Example: point (960, 540) on a 1920 by 1080 game camera gives (0.5, 0.5).
		Vector2 normalizedScreenPos = new Vector2(p.x/w, p.y/h);

		float uw = UICamera.pixelWidth;
		float uh = UICamera.pixelHeight;

		// On a 1280 by 720 UI camera, (0.5, 0.5) becomes (640, 360).
		Vector3 uiScreenPos = new Vector3(uw * normalizedScreenPos.x, uh * normalizedScreenPos.y, p.z);
		return uiScreenPos;
	}
}
