/*
 * Equippable part that holds the upgradable tuning values for missile lock-on and moves the camera
 * into and out of its RocketHead_CameraState. Each frame while it is equipped, it copies
 * distanceToTrack into the camera state, then enters or releases that state depending on the
 * player's current state. When the part becomes collectible or is destroyed, the camera state's
 * targets are cleared and the state is released. The camera state reads the remaining values
 * through the properties here.
 */
using Camera_GUI.GUI.HUD;
using UnityEngine;
using UpgradeBehaviours;

public class RocketHead_Lock_Controller : CollectiblePart {

    [SerializeField]
    private RocketHead_CameraState cameraState;

    [SerializeField]
    private UpgradeFloat distanceToTrack;
    [SerializeField]
    private UpgradeBool missilesEnabled;
    [SerializeField]
    private UpgradeInt missilesWaveSize;
    [Tooltip("Allow selecting the same target more than once")]
    [SerializeField]
    private UpgradeBool multitracking = new UpgradeBool(false);

    /// <summary>
    /// Radius of the acquisition sphere, also the distance beyond which held targets are dropped;
    /// separate from distanceToTrack, which feeds the camera state's distanceToEnemy.
    /// </summary>
    [SerializeField]
    private UpgradeFloat maxTrackingDistance = new UpgradeFloat(20);
    [SerializeField]
    private UpgradeFloat targetAcquisitionTime = new UpgradeFloat(0.5f);
    /// <summary>
    /// Full cone widths in degrees; the camera state compares angles against half of each.
    /// </summary>
    [SerializeField]
    private UpgradeFloat maxAcquisitionDegrees = new UpgradeFloat(120);
    [SerializeField]
    private UpgradeFloat maxAcquiredDegrees = new UpgradeFloat(180);

    public float DistanceToTrack {
        get { return (float)(UpgradeFloat)distanceToTrack; }
    }

    public bool MissilesEnabled {
        get { return (bool)(UpgradeBool)missilesEnabled; }
    }

    public int MissilesWaveSize {
        get { return (int)(UpgradeInt)missilesWaveSize; }
    }

    public bool Multitracking {
        get { return (bool)(UpgradeBool)multitracking; }
    }

    public float MaxTrackingDistance {
        get { return (float)(UpgradeFloat)maxTrackingDistance; }
    }

    public float TargetAcquisitionTime {
        get { return (float)(UpgradeFloat)targetAcquisitionTime; }
    }

    public float MaxAcquisitionDegrees {
        get { return (float)(UpgradeFloat)maxAcquisitionDegrees; }
    }

    public float MaxAcquiredDegrees {
        get { return (float)(UpgradeFloat)maxAcquiredDegrees; }
    }

    protected override IUpgradableValue[] UpgradeValues {
        get {
            // Lists all eight upgradable fields, so each one takes part in the base class's
            // upgrade handling.
            return new IUpgradableValue[] 
            { distanceToTrack, missilesEnabled, missilesWaveSize, maxTrackingDistance, targetAcquisitionTime, maxAcquisitionDegrees,
                maxAcquiredDegrees, multitracking };
        }
    }

    public override void PartIsCollected() {
        // Prepares the camera state's indicator before the base collection handling runs.
        cameraState.SetUpIndicator();
        base.PartIsCollected();
    }

    public override void PartIsCollectible() {
        // Unlike PartIsCollected and DoDestroy, this override does not call the base method.
        cameraState.ClearTargets();
        cameraState.ReleaseState();
    }

    protected override void DoDestroy() {
        base.DoDestroy();

        cameraState.ClearTargets();
        cameraState.ReleaseState();
    }

    // we don't care about updates when not equipped
    public override void UpdatePart() {

        base.UpdatePart();

        CameraController cam = CameraController._instance;

        // Enters the camera state only if the player's state is in lockOnStatesAllowed, the state
        // is not already current, the game is in control and the current camera state is not
        // special. It is released only when the player's state leaves the allowed set while this
        // state is current, so losing control alone does not release it.
        if (!isCollectible) { 
            cameraState.distanceToEnemy = (float)distanceToTrack;
            if (FlagsHelper.IsSet(cameraState.lockOnStatesAllowed, Level_Controller.player.currentState.stateType)
                && cam.currentCameraState != cameraState && Game_Controller.isInControl && !cam.currentCameraState.IsSpecialState) {
                cam.SetState(cameraState);
            } else if (!FlagsHelper.IsSet(cameraState.lockOnStatesAllowed, Level_Controller.player.currentState.stateType) && cam.currentCameraState == cameraState) {
                cam.ReleaseState();
            }
        } else if (cam.currentCameraState == cameraState) {
            // Unequipped while still the active camera state: targets, markers and Median are
            // cleared before the state is released.
            cameraState.ClearTargets();
            cameraState.ReleaseState();
        }
    }
}
