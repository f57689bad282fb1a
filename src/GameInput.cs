using UnityEngine;
using System;
using PlatformIndependent.Input;
using SimpleRx;
using SimpleRx.Subjects;
using SimpleRx.Disposables;
using VirtualFiles;

/// <summary>
/// This class is the interface to all communication between the game and
/// a set of input devices.
/// 
/// It wraps the specific logic for each device and abstracts the inconsistent
/// "device natives" (such as "KeyCode.Space") into a list of uniform 
/// "InputButtons" (such as "InputButton.Jump").
/// 
/// InputButtons always have the same name across different devices. If we introduce
/// a similar device in the future, simply write a new wrapper that maps InputButtons
/// to it's corresponding device natives.
/// </summary>
public class GameInput: MonoBehaviour, IDisposable
{
    /// <summary>
    /// The axis dead zone fraction, above which we start registering changes
    /// in mouse/joystick/etc positions.
    /// </summary>
    public static float deadZone = .1f;

    //
    // GameInput is a singleton.
    //
    #region Singleton Description
    private static GameInput singleInstance = null;
    private static object instanceLock = new object();
    #endregion
    
    /// <summary>
    /// The dead zone for the InputBuffer checks against the state's input beat.
    /// </summary>
    public static float comboDeadZone = .7f;


    /// <summary>
    /// We defined an abstract class able to capture input from devices.
    /// </summary>
    private static InputCapture inputCapture = null;
    /// <summary>
    /// The NullInputCapture has no implementation, it always return false/0.
    /// Useful when the input isn't initialized.
    /// </summary>
    private static NullInputCapture nullInputCapture = new NullInputCapture();

    /// <summary>
    /// When locking the movement from default gamecode, input will be buffered here.
    /// </summary>
    private static InputBuffer inputBuffer = new InputBuffer();

    // If more than 0, we're overriden, and should freeze everything else.
    private uint overrides = 0;

    // This multiplier is used by the game code to invert the vertical/horizontal values.
    public static float invertedY = 1;
    public static float invertedX = 1;
    // The above, but with flight.
    public static float invertedYFly = 1;
    public static float invertedXFly = 1;

    /// <summary>
    /// Usually: weapon is selected by holding a direction and pressing
    /// weapon button; alternatively: the player presses both a direction and weapon
    /// button, with the first taking effect.
    /// </summary>
    public static bool alternativeWeaponSelection = true;
    /// <summary>
    /// Usually: run key makes the character run forward. Can toggle to allow for reverse-running.
    /// </summary>
    public static bool allowSpecialRunKey = true;
    /// <summary>
    /// Usually, right mouse button triggers third person mode; alternatively, keep first person
    /// while the right mouse button is pressed.
    /// </summary>
    public static bool cameraControlsFirstPerson = false;
    /// <summary>
    /// Is the camera shake allowed?
    /// </summary>
    public static bool cameraShakeActive = true;

    private static BehaviorSubject<bool> cameraMouseSubject = new BehaviorSubject<bool>(false);
    private static bool cameraMouseMovement = true;
    public static float cameraSensitivity = .5f;
    public static float minCameraXSpeed = .35f;
    public static float maxCameraXSpeed = 2f;
    public static float cameraYSensitivity = .7f;
    public static float minCameraYSpeed = .5f;
    public static float maxCameraYSpeed = 1f;

    /// <summary>
    /// Used to skip input buffering while a menu is displayed.
    /// </summary>
    private MenuController menuController;

    private bool initialized = false;

    private bool wasCursorLocked;

    private bool useExhibitorMode;

    private static bool isMouseLockAllowed = true;

    private static InputBeat runInput = new InputBeat { rightTriggerPressed = true, leftTriggerPressed = true };
    private static InputBeat specialRunInput = new InputBeat { specialRunPressed = true };
    private static InputBeat jumpInput = new InputBeat { jumpPressed = true };
    private static InputBeat softAttackInput = new InputBeat { attack1Pressed = true };
    private static InputBeat hardAttackInput = new InputBeat { attack2Pressed = true };
    private static InputBeat evadeInput = new InputBeat { evadePressed = true };

    [SerializeField] [Range(0, 0.95f)]
    private float axisDeadZone = 0.1f;

    [SerializeField]
    private string mouseXAxis = "mouse x";
    [SerializeField]
    private string mouseYAxis = "mouse y";
    [SerializeField]
    private string mouseWheelAxis = "mouse z";

    public float AxisDeadZone
    {
        get { return deadZone; }
        set
        {
            // Clamps the value to 0..0.95, so a dead zone can never swallow the whole axis range.
            // For example, 1.2 is stored as 0.95. Both the serialized field and the shared static
            // are updated so the inspector and runtime code agree.
            float value2 = Mathf.Clamp(value, 0f, 0.95f);
            axisDeadZone = value2;
            deadZone = value2;
        }
    }

    private void OnValidate()
    {
        // Pushes inspector edits through the property setters, so the clamp and the empty-name
        // checks also apply to values typed in the editor.
        AxisDeadZone = axisDeadZone;

        MouseXAxis = mouseXAxis;
        MouseYAxis = mouseYAxis;
        MouseWheelAxis = mouseWheelAxis;
    }

    public string MouseXAxis
    {
        get { return mouseXAxis; }
        private set
        {
            // Empty or null names are ignored, and the last valid axis name is kept.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            mouseXAxis = value;
            MouseAxisX = value;
        }
    }

    public string MouseYAxis
    {
        get { return mouseYAxis; }
        private set
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            mouseYAxis = value;
            MouseAxisY = value;
        }
    }

    public string MouseWheelAxis
    {
        get { return mouseWheelAxis; }
        private set
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            mouseWheelAxis = value;
            MouseAxisWheel = value;
        }
    }

    public static string MouseAxisX { get; private set; }

    public static string MouseAxisY { get; private set; }

    public static string MouseAxisWheel { get; private set; }

    /// <summary>
    /// While any override is active, or before a capture exists, every query goes to the null
    /// capture and reads as false or zero.
    /// </summary>
    public static IInputCapture InputCapture
    {
        get
        {
            return !Overriden && inputCapture != null ? inputCapture : nullInputCapture;
        }
    }

	/// <summary>
	/// Goes through the InputCapture property, so overrides also blank out control lookups.
	/// </summary>
	public static InputGroup GetControl(InputButton control)
	{
		return InputCapture.GetControl(control);
	}

    private static bool Overriden
    {
        // Uses Unity's object truth test, so a destroyed instance counts as absent and there is
        // then no override.
        get { return singleInstance && singleInstance.overrides != 0; }
    }

    /// <summary>
    /// Returns a disposable, must dispose to undo the override.
    /// </summary>
    public static IDisposable Override()
    {
        // Returns null when no GameInput exists yet, so callers must handle a null disposable.
        if (!singleInstance)
        {
            return null;
        }

        // Overrides nest. Each call adds one, and input stays frozen until every returned
        // disposable has been disposed.
        singleInstance.overrides++;
        return new AnonymousDisposable(singleInstance.UndoOverride);
    }

    private void UndoOverride()
    {
        // Guards the unsigned counter from wrapping below zero when a disposable is disposed too
        // often.
        if (overrides == 0)
        {
            throw new InvalidOperationException("Disposing of more overrides than possible.");
        }

        overrides--;
    }

    public static bool WasPressed(params InputButton[] controls)
    {
        return InputCapture.WasPressed(controls);
    }
    public static bool IsPressed(params InputButton[] controls)
    {
        return InputCapture.IsPressed(controls);
    }
    public static bool ArePressed(params InputButton[] controls)
    {
        return InputCapture.ArePressed(controls);
    }
    public static bool WerePressed(params InputButton[] controls)
    {
        return InputCapture.WerePressed(controls);
    }
    public static bool WasReleased(params InputButton[] controls)
    {
        return InputCapture.WasReleased(controls);
    }
    public static bool IsReleased(params InputButton[] controls)
    {
        return InputCapture.IsReleased(controls);
    }
    public static bool AreReleased(params InputButton[] controls)
    {
        return InputCapture.AreReleased(controls);
    }
    public static bool WereReleased(params InputButton[] controls)
    {
        return InputCapture.WereReleased(controls);
    }

    public static bool WasDirectionPressed
    {
        get { return InputCapture.WasDirectionPressed; }
    }
    public static bool IsDirectionPressed
    {
        get { return InputCapture.IsDirectionPressed; }
    }
    public static bool WasDirectionReleased
    {
        get { return InputCapture.WasDirectionReleased; }
    }
    public static bool IsDirectionReleased
    {
        get { return InputCapture.IsDirectionReleased; }
    }
    /// <returns>
    /// The input derived from the device mapped as a direction, fit for 2D games.
    /// </returns>
    public static Vector2 Direction
    {
        get { return InputCapture.Direction; }
    }

    public static bool WasCameraDirectionPressed
    {
        get { return InputCapture.WasCameraDirectionPressed; }
    }
    public static Vector2 CameraDirection
    {
        get { return InputCapture.CameraDirection; }
    }
    public static bool CameraRight
    {
        get { return InputCapture.CameraRight; }
    }
    public static bool CameraLeft
    {
        get { return InputCapture.CameraLeft; }
    }
    public static bool CameraUp
    {
        get { return InputCapture.CameraUp; }
    }
    public static bool CameraDown
    {
        get { return InputCapture.CameraDown; }
    }

    public static bool MenuUp
    {
        get { return InputCapture.MenuUp; }
    }
    public static bool MenuDown
    {
        get { return InputCapture.MenuDown; }
    }
    public static bool MenuRight
    {
        get { return InputCapture.MenuRight; }
    }
    public static bool MenuLeft
    {
        get { return InputCapture.MenuLeft; }
    }
    public static bool MenuAccept
    {
        get { return InputCapture.MenuAccept; }
    }
    public static bool MenuAcceptReleased
    {
        get { return InputCapture.MenuAcceptReleased; }
    }
    public static bool MenuCancel
    {
        get { return InputCapture.MenuCancel; }
    }
    public static bool MenuCancelReleased
    {
        get { return InputCapture.MenuCancelReleased; }
    }

    /// <returns>
    /// True when something (actually a key/button) is pressed.
    /// </returns>
    public static bool AnyButtonPressed()
    {
        return InputCapture.AnyButtonPressed;
    }

    /// <returns>
    /// True when something (actually a button/key/direction) has received input.
    /// </returns>
    public static bool AnyInputReceived()
    {
        return InputCapture.AnyInputReceived;
    }
    
    /// <summary>
    /// Multipliers are stored as 1 or -1. Any negative value counts as inverted.
    /// </summary>
    public static bool InvertedY { get { return invertedY < 0f; } }
    public static bool InvertedX { get { return invertedX < 0f; } }
    public static bool InvertedYFly { get { return invertedYFly < 0f; } }
    public static bool InvertedXFly { get { return invertedXFly < 0f; } }

    public static IDisposable SubscribeToCameraMouseChange(SimpleRx.IObserver<bool> observer)
    {
        return cameraMouseSubject.Subscribe(observer);
    }

    public static bool CameraMouseMovement
    {
        get { return cameraMouseMovement; }
        set
        {
            // Every assignment is pushed to subscribers, even when the value has not changed.
            cameraMouseMovement = value;
            cameraMouseSubject.OnNext(cameraMouseMovement);
        }
    }

    /// <summary>
    /// The exponent 1.5 flattens the low end of the slider. For example, 0.5 gives about 0.354.
    /// </summary>
    private static float CameraSensitivityAdjusted { get { return Mathf.Pow(cameraSensitivity, 1.5f); } }
    /// <summary>
    /// Maps the adjusted sensitivity linearly between the min and max speed. With a sensitivity of
    /// 0.5: 0.35 + 0.354 * 1.65 gives about 0.93.
    /// </summary>
    public static float CameraSensitivityX { get { return minCameraXSpeed + CameraSensitivityAdjusted * (maxCameraXSpeed - minCameraXSpeed); } }
    /// <summary>
    /// With a sensitivity of 0.5: 0.5 + 0.354 * 0.5 gives about 0.68.
    /// </summary>
    public static float CameraSensitivityY { get { return minCameraYSpeed + CameraSensitivityAdjusted * (maxCameraYSpeed - minCameraYSpeed); } }

    private void Awake()
    {
        Initialize();
    }

    //Called when a level is loaded. We need a new reference to the menu controller.
    private void OnLevelWasLoaded(int level)
    {
        Initialize();
    }

    private void Initialize()
    {
        // Runs on every call, because each level brings its own MenuController.
        menuController = FindObjectOfType<MenuController>();

        // After the first run, a level load only resets the capture's state. Settings and the
        // capture object are kept.
        if (initialized)
        {
            inputCapture.Reset();
            return;
        }

        initialized = true;

        // We'll have an Input buffer available at all times.
        inputBuffer = new InputBuffer();

        // The first instance becomes the singleton and survives scene changes. Later instances
        // destroy themselves before touching shared settings or the capture.
        lock (instanceLock)
        {
            if (!singleInstance)
            {
                Debug.Log("Setting GameInput instance to " + gameObject.name, gameObject);
                singleInstance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (singleInstance != this)
            {
                Debug.LogWarning("One too many GameInput instances", gameObject);
                Destroy(gameObject);
                return;
            }
        }

        // Settings are loaded before the capture is created, so the inversion and camera values
        // are already in place for the first Update.
        LoadSettings();
        HideMouseCursor();

        MouseXAxis = mouseXAxis;
        MouseYAxis = mouseYAxis;
        MouseWheelAxis = mouseWheelAxis;

        // The capture is created only once, by the instance that became the singleton.
        inputCapture = new InputCapture();
        inputCapture.Initialize();
    }
    
    /// <summary>
    /// On dispose, deinitialize, so that the values reset.
    /// </summary>
    public void Dispose()
    {
        // Resets the shared state so that a later Initialize can start over.
        inputCapture.Release();
        inputCapture = null;

        menuController = null;

        initialized = false;

        cameraMouseSubject.Dispose();
        // The old subject is disposed and replaced, so earlier subscribers stop receiving
        // camera-mouse changes.
        cameraMouseSubject = new BehaviorSubject<bool>(false);

        singleInstance = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Shows and unlocks the mouse cursor.
    /// </summary>
    public static void ShowMouseCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Hides the mouse cursor.
    /// </summary>
    public static void HideMouseCursor()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Releases the input capture when the active instance is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // multiple instances may exist, only delete current one
        if (singleInstance == this)
        {
            // Only the active singleton releases the shared capture. A destroyed duplicate leaves
            // it alone.
            inputCapture.Release();
            inputCapture = null;
        }
    }

    /// <summary>
    /// Static shortcut for saving settings
    /// </summary>
    public static void SaveInput()
    {
        // Writes the preference file first, then the capture's own button configuration.
        SaveSettings();
        inputCapture.SaveConfiguration();
    }

    /// <summary>
    /// Loads the settings from a file.
    /// </summary>
    static void LoadSettings()
    {
        // Fallback order is: custom file, then its backup, then the default file. A failure in the
        // default file is only logged, and the current values stay as they are.
        if (!FileProvider.Instance.ExistsCustomFile(DataFile.Input))
        {
            LoadDefaultSettings();
            return;
        }

        IWritableFile customFile = FileProvider.Instance.GetCustomFile(DataFile.Input);
        try
        {
            // Any parse error aborts the read. Entries applied before the failing line remain set
            // while the fallback file is read over them.
            LoadSettings(customFile.Contents);
        }
        catch
        {
            Debug.LogError("Error loading input settings. Loading backup.");

            if (customFile.HasBackup)
            {
                LoadBackupSettings(customFile);
            }
            else
            {
                Debug.LogError("No input settings backup. Loading defaults");
                // couldn't recover from anywhere, load default settings
                LoadDefaultSettings();
            }
        }
    }

    /// <summary>
    /// Loads the settings from the file backup.
    /// </summary>
    private static void LoadBackupSettings(IWritableFile customFile)
    {
        try
        {
            LoadSettings(customFile.Backup);
        }
        catch
        {
            Debug.LogError("Error loading backup. Loading defaults");
            LoadDefaultSettings();
        }
    }

    private static void LoadDefaultSettings()
    {
        try
        {
            LoadSettings(FileProvider.Instance.GetDefaultFile(DataFile.Input).Contents);
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading default input settings:" + Environment.NewLine + e.Message);
        }
    }

    static void LoadSettings(string text)
    {
        //Making sure the numbers are being read correctly
        using (var invariantCulture = new InvariantCulture())
        {
            //Read settings
            var lines = text.Split(
                    new[] { "\n", "\r\n" },
                    StringSplitOptions.RemoveEmptyEntries
                );

            foreach (var line in lines)
            {
                // Each line must be exactly key:value. A value holding another colon makes more
                // than two parts and is skipped. Unknown keys fall through the switch without a
                // warning.
                var parts = line.Split(':');

                if (parts.Length != 2)
                {
                    Debug.LogWarning("Ignoring input settings entry '" + line + "'");
                    continue;
                }

                var setting = parts[0];
                var value = parts[1];
                switch (setting)
                {
                    case "invertedY":
                        // The inversion values must be whole numbers such as 1 or -1. A value like
                        // "1.0" throws and triggers the fallback.
                        invertedY = int.Parse(value);
                        break;
                    case "invertedX":
                        invertedX = int.Parse(value);
                        break;
                    case "invertedYFly":
                        invertedYFly = int.Parse(value);
                        break;
                    case "invertedXFly":
                        invertedXFly = int.Parse(value);
                        break;
                    case "alternativeWeaponSelection":
                        alternativeWeaponSelection = bool.Parse(value);
                        break;
                    case "allowSpecialRunKey":
                        allowSpecialRunKey = bool.Parse(value);
                        break;
                    case "cameraMouseMovement":
                        // Assigned through the property so that camera-mouse subscribers are
                        // notified of the loaded value.
                        CameraMouseMovement = bool.Parse(value);
                        break;
                    case "cameraMouseSensitivity":
                        // Read under the invariant culture, so a decimal point is expected
                        // regardless of the system locale.
                        cameraSensitivity = float.Parse(value);
                        break;
                    case "cameraControlsFirstPerson":
                        cameraControlsFirstPerson = bool.Parse(value);
                        break;
                    case "cameraShake":
                        cameraShakeActive = bool.Parse(value);
                        break;
                }
            }
        }
    }

    /// <summary> 
    /// Writes all the settings as key:value lines to the custom input file.
    /// </summary>
    private static void SaveSettings()
    {
        using (var c = new InvariantCulture())
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The int casts write 1 or -1, matching the int.Parse on load. Booleans are written as
            // True or False, which bool.Parse accepts.
            sb.AppendLine("invertedX:" + (int)invertedX);
            sb.AppendLine("invertedY:" + (int)invertedY);
            sb.AppendLine("invertedXFly:" + (int)invertedXFly);
            sb.AppendLine("invertedYFly:" + (int)invertedYFly);
            sb.AppendLine("alternativeWeaponSelection:" + alternativeWeaponSelection);
            sb.AppendLine("allowSpecialRunKey:" + allowSpecialRunKey);
            sb.AppendLine("cameraMouseMovement:" + CameraMouseMovement);
            sb.AppendLine("cameraMouseSensitivity:" + cameraSensitivity);
            sb.AppendLine("cameraControlsFirstPerson:" + cameraControlsFirstPerson);
            sb.AppendLine("cameraShake:" + cameraShakeActive);
            FileProvider.Instance
                .GetCustomFile(DataFile.Input)
                .ModifyContents(sb.ToString());
        }
    }

    /// <summary>
    /// Updates the input capture and the input buffer.
    /// </summary>
    private void Update()
    {
        InputCapture.Update();

        // Combo input is buffered only while the player is in control and no menu is shown.
        if (Game_Controller.isInControl && !menuController.MenuDisplayed)
        {
            inputBuffer.Update();
        }

        // When the editor loses focus, then the cursor appears nomatter what
        // Esc appears to also show the cursor.
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ShowMouseCursor();
            }

            // track whether the cursor is currently locked
            if (Cursor.visible && wasCursorLocked)
            {
                wasCursorLocked = false;
            }
            else if (!Cursor.visible && !wasCursorLocked)
            {
                wasCursorLocked = true;
            }
        }

        //Screenshot function
        if (Input.GetKeyDown(KeyCode.F12))
        {
            CameraController.CaptureScreenshot();
        }

        #region Member Exclusive
        if (useExhibitorMode)
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                // With Shift held, Y and X flip the camera inversion at runtime. This change is
                // not saved.
                if (Input.GetKeyDown(KeyCode.Y))
                    invertedY *= -1;
                if (Input.GetKeyDown(KeyCode.X))
                    invertedX *= -1;
            }
        }
        #endregion
    }

    /// <summary>
    /// Whether the mouse should be locked or not.
    /// E.g. We abort the mouse lock for inputs that use the mouse to navigate.
    /// </summary>
    public static bool IsMouseLockAllowed
    {
        get { return isMouseLockAllowed; }
        private set { isMouseLockAllowed = value; }
    }
    
    public static void AbortMouseLock()
    {
        // Once aborted, mouse locking stays disallowed, because nothing in this class sets the
        // flag back to true.
        IsMouseLockAllowed = false;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Gets the input from the axis. 
    /// Vertical and Horizontal Input are per-user defined in the input settings.
    /// </summary>
    /// <returns>The axis input.</returns>
    public static Vector3 GetAxisInput()
    {
        // Returns zero when the player is not in control or there is no player, so the camera and
        // player below are never missing.
        if (!Game_Controller.isInControl || Level_Controller.player == null)
		{
            return Vector3.zero;
		}

        // Camera direction
        Vector3 camUp = CameraController.GameCamera.transform.up;

        //different between camera and player
        Vector3 diff = Level_Controller.player.transform.position - CameraController.GameCamera.transform.position;

        //Smooth camera transition to new plane
        if (Vector3.Angle(diff, CameraController.GameCamera.transform.forward) > 90)
        {
            diff = -diff;
        }
        // Flips the camera's up vector when it faces away from the camera's forward direction,
        // which keeps stick-up pointing consistently.
        if (Vector3.Angle(camUp, CameraController.GameCamera.transform.forward) > 90)
        {
            camUp = -camUp;
        }

        //Project the camera up vector onto player plane
        Vector3 playerN = Level_Controller.player.currentNormal;
        // Removes the part of the camera's up vector that lies along the player's surface normal,
        // leaving a forward axis on the player's plane. If the two are parallel, the result is
        // zero and the movement along it vanishes.
        camUp = camUp - Vector3.Project(camUp, playerN);
        camUp.Normalize();

        ///Set up 3rd basis vector
        Vector3 thrdBasisVect = Vector3.Cross(playerN, camUp);

        //multiply unit vectors by their respective input axis
        camUp *= InputCapture.Direction.y;
        // Stick y drives the forward axis and stick x drives the sideways axis. The sum is not
        // renormalized, so the stick's magnitude is kept.
        thrdBasisVect *= InputCapture.Direction.x;

        return camUp + thrdBasisVect;
    }

	/// <summary>
	/// Gets the direction input transformed as a unit vector and as if the main camera is the frame-of-reference.
	/// </summary>
	/// <returns>Unit vector transformed to the camera</returns>
	/// <param name="uVector">The 3D vector by which to ensure perpendicularity of the result, must already be a unit vector</param>
	public static Vector3 GetAxisInput(Vector3 uVector)
	{
		// Unlike the overload without parameters, this version does not check for a player,
		// because it uses only the camera and the given vector.
		if (!Game_Controller.isInControl) 
		{
			return Vector3.zero;
		}

		// Camera direction
		Vector3 fwd = CameraController.GameCamera.transform.forward;

		//Given 3-D unit vector
		Vector3 refVec = uVector;

		//Project the camera vector onto plane normal to uVector
		fwd -= Vector3.Project(fwd, refVec);
		// If the camera looks straight along uVector, the projection leaves zero and Normalize
		// keeps it at zero, so only sideways input remains.
		fwd.Normalize();

		///Set up 3rd basis vector
		Vector3 thrdBasisVect = Vector3.Cross(refVec, fwd);

		//multiply unit vectors by their respective input axis
		fwd *= InputCapture.Direction.y;
		// Cross(refVec, fwd) is already unit length when both vectors are unit length and
		// perpendicular, which is why uVector must be a unit vector.
		thrdBasisVect *= InputCapture.Direction.x;

		return thrdBasisVect + fwd;
	}

    /// <returns>
    /// The input of the direction, without any additional or environmental influences.
    /// It's just what the gamepad or keyboard is reporting to us.
    /// </returns>
    public static Vector2 GetPureInput()
    {
        return InputCapture.Direction;
    }

    /// For when the character holds the flight stick.
    public static Vector2 GetFlightInput()
    {
        if (!Game_Controller.isInControl)
        {
            return Vector2.zero;
        }

        Vector2 raw = InputCapture.Direction;

        // Inverted FlightStick Controlls
        float yInput = raw.y * invertedYFly;
        // Flight uses its own inversion multipliers, separate from the camera ones.
        float xInput = raw.x * invertedXFly;

        return new Vector2(xInput, yInput);
    }

    /// <summary>
    /// Gets the camera input, based on keyboard buttons or mouse movements.
    /// Input values are controllable through
    /// public class variables: cameraSenstivityX, cameraSensitivityY
    /// </summary>
    /// <returns>The camera input.</returns>
    public static Vector2 GetCameraInput()
    {
        //Determine Camera speed
        if (Game_Controller.isInCameraControl)
        {
            //Inverted Mouse Controlls
            Vector2 raw = InputCapture.CameraDirection;
            // Each axis is scaled by its inversion sign and its sensitivity. For example, a raw y
            // of 1 with inversion and a sensitivity of 0.68 gives -0.68.
            float yInput = raw.y * invertedY * CameraSensitivityY;
            float xInput = raw.x * invertedX * CameraSensitivityX;

            return new Vector2(xInput, yInput);
        }

        return Vector2.zero;
    }
    
    /// <summary>
    /// A special camera input that is used for camera controing in
    /// first person mode.
    /// </summary>
    public static Vector2 GetFirstPersonInput()
    {
        //Determine Camera speed
        if (Game_Controller.isInCameraControl)
        {
            //Inverted Mouse Controlls
            //Depending on the option, either use the regular stick, or
            //the one we use for camera control
            Vector2 raw = cameraControlsFirstPerson
                ? InputCapture.CameraDirection
                : InputCapture.Direction;

            float yInput = raw.y * invertedY * CameraSensitivityY;
            float xInput = raw.x * invertedX * CameraSensitivityX;

            return new Vector2(xInput, yInput);
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Clears all inputs from the buffer.
    /// </summary>
    public static void ClearBuffer()
    {
        inputBuffer.Clear();
    }

    /// <summary>
    /// Checks if the input buffer held a certain state's input beat.
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static bool CheckBufferAgainsState(CharacterState state)
    {
        ///Select an input from below based on whether this is a "special" beat, otherwise
        ///select based on the state's type.
        if (state.specialInput)
        {
            return inputBuffer.CheckBeat(state.specialInputBeat);
        }

        switch (state.stateType)
        {
            // Buttons with the if statement will use the Special Run Key iff the player has allowed it
            case CharacterState.StateType.RUN:
                // With the special run key allowed, the trigger-pair beat is never checked for
                // RUN.
                if (allowSpecialRunKey)
                    return inputBuffer.CheckBeat(specialRunInput);
                return inputBuffer.CheckBeat(runInput);
                
            // Jump and double jump are the same now
            case CharacterState.StateType.JUMP:
                return inputBuffer.CheckBeat(jumpInput);
            case CharacterState.StateType.DOUBLE_JUMP:
                return inputBuffer.CheckBeat(jumpInput);
            case CharacterState.StateType.RUNNING_JUMP:
                return inputBuffer.CheckBeat(jumpInput);

            // One soft attack button
            case CharacterState.StateType.SOFT_ATTACK_GROUND_START:
                return inputBuffer.CheckBeat(softAttackInput);
            case CharacterState.StateType.SOFT_ATTACK_GROUND_MIDDLE:
                return inputBuffer.CheckBeat(softAttackInput);
            case CharacterState.StateType.SOFT_ATTACK_GROUND_END:
                return inputBuffer.CheckBeat(softAttackInput);
            case CharacterState.StateType.SOFT_ATTACK_AIR_START:
                return inputBuffer.CheckBeat(softAttackInput);
            case CharacterState.StateType.SOFT_ATTACK_AIR_MIDDLE:
                return inputBuffer.CheckBeat(softAttackInput);
            case CharacterState.StateType.SOFT_ATTACK_AIR_END:
                return inputBuffer.CheckBeat(softAttackInput);               

            // Evade/Dodge
            case CharacterState.StateType.EVADE:
                return inputBuffer.CheckBeat(evadeInput);

            // One heavy attack button
            case CharacterState.StateType.HARD_ATTACK_GROUND_START:
                return inputBuffer.CheckBeat(hardAttackInput);
            case CharacterState.StateType.HARD_ATTACK_GROUND_MIDDLE:
                return inputBuffer.CheckBeat(hardAttackInput);
            case CharacterState.StateType.HARD_ATTACK_GROUND_END:
                return inputBuffer.CheckBeat(hardAttackInput);
            case CharacterState.StateType.HARD_ATTACK_AIR_START:
                return inputBuffer.CheckBeat(hardAttackInput);
            case CharacterState.StateType.HARD_ATTACK_AIR_MIDDLE:
                return inputBuffer.CheckBeat(hardAttackInput);
            case CharacterState.StateType.HARD_ATTACK_AIR_END:
                return inputBuffer.CheckBeat(hardAttackInput);

            // States without a mapped beat never match the buffer.
            default:
                return false;
        }
    }

    /// <summary>
    /// Checks the buffer to see if it contains the beat.
    /// </summary>
    /// <param name="beat">The Input Beat we're checking against</param>
    /// <returns>If the buffer starts with this beat</returns>
    public static bool CheckBufferAgainstBeat(InputBeat beat)
    {
        return inputBuffer.CheckBeat(beat);
    }

    /// <summary>
    /// Checks if there is any input for an InputBeat.
    /// </summary>
    /// <param name="b">The Input Beat we're checking</param>
    /// <returns>If there is input present for this Input Beat</returns>
    public static bool BeatChecks(InputBeat b)
    {
        // True if any pressed or paused flag is set on the beat. It only inspects the beat and
        // does not read the buffer.
        return b.jumpPressed || b.jumpPaused || b.evadePressed || b.evadePaused || b.attack1Pressed || b.attack1Paused || b.attack2Pressed || b.attack2Paused || 
            b.directionPressed || b.directionPaused || b.leftTriggerPressed || b.leftTriggerPaused || b.rightTriggerPressed || b.rightTriggerPaused || b.specialRunPressed
            || b.specialRunPaused;
    }

    // When the app loses focus from Alt-Tab, clear the buffer before the app comes back in.
    private void OnApplicationFocus()
    {
        // Unity also calls this when focus returns, so the buffer is cleared both on leaving and
        // on returning.
        ClearBuffer();
    }

    public static HybridContent ReplaceControllers(string text)
    {
        // Goes through the InputCapture property, so the null capture handles the replacement
        // while input is overridden.
        return InputCapture.Hub.ReplaceButtonNames(text);
    }
}
