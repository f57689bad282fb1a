/*
 * Switches the camera to a set state while something is inside the trigger. It restores whichever
 * state was active before when the object leaves, when this component is disabled, or when Release
 * is called.
 */
using UnityEngine;

public class CameraTrigger_GoToPrevious : MonoBehaviour
{
    public CameraState cameraState;

    private CameraState previous;

    void OnTriggerEnter()
    {
        // The null check keeps a second entry from overwriting the saved state with this trigger's
        // own state.
        if (previous == null)
        {
            var cameraController = CameraController._instance;

            previous = cameraController.currentCameraState;
            cameraController.SetState(cameraState);
        }
    }

    void OnTriggerExit()
    {
        if (previous != null)
        {
            CameraController._instance.SetState(previous);
            
            previous = null;
        }
    }

    void OnDisable()
    {
        if (previous != null)
        {
            CameraController._instance.SetState(previous);
            
            previous = null;
        }
    }

    public void Release() {
        if(previous != null) {
            CameraController._instance.SetState(previous);
            
            previous = null;
        }
    }
}
