/*
 * Links a collectible part to an UncertaintyCamera. Collecting sets up the indicator and the slow
 * factor. On each update while it is held, it pushes the tracking distance and switches the camera
 * in or out depending on whether the player's current state type is among the allowed lock-on
 * flags. Making the part collectible again or destroying it releases the camera state.
 */
using UnityEngine;

public class Uncertaintifier : CollectiblePart {
	public UncertaintyCamera cameraState;
	public UpgradeFloat distanceToTrack;
	public UpgradeFloat slowFactor;

	protected override IUpgradableValue[] UpgradeValues {
        get {
            return new IUpgradableValue[] { distanceToTrack, slowFactor };
        }
    }
	
	public override void PartIsCollected() {
		this.cameraState.SetUpIndicator ();
		this.cameraState.slowFactor = slowFactor;
		base.PartIsCollected ();
	}

	public override void PartIsCollectible() {
		this.cameraState.ReleaseState ();
	}

	protected override void DoDestroy() {
		base.DoDestroy ();

		this.cameraState.ReleaseState ();
	}

	public override void UpdatePart() {

		base.UpdatePart ();

		CameraController controller = CameraController._instance;
		// isCollectible being false means the part is held.
		if (!isCollectible) {
			cameraState.distanceToEnemy = distanceToTrack;
			if (FlagsHelper.IsSet<CharacterState.StateType>(cameraState.lockOnStatesAllowed, Level_Controller.player.currentState.stateType)
				&& controller.currentCameraState != cameraState
				&& Game_Controller.isInControl) {
				// Does not replace a special camera state, so the lock-on waits until that state
				// ends.
				if (!controller.currentCameraState.IsSpecialState)
				controller.SetState (cameraState);
			} else if (!FlagsHelper.IsSet<CharacterState.StateType>(cameraState.lockOnStatesAllowed, Level_Controller.player.currentState.stateType) && controller.currentCameraState == cameraState) {
				// Leaving an allowed state type drops the target before the controller gives up
				// this camera state.
				cameraState.ReleaseTarget ();
				controller.ReleaseState ();
			}
		} else if (controller.currentCameraState == cameraState) {
			cameraState.ReleaseState ();
		}
	}
}
