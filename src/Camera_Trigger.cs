/*
 * Applies a camera state once something has stayed in the trigger longer than delay seconds, and
 * on exit releases the camera state and resets the timer.
 */
using UnityEngine;

public class Camera_Trigger : MonoBehaviour
{

    public CameraState cameraState;

    public float delay;

    private float timeIntrigger;

    void OnTriggerStay()
    {
        timeIntrigger += Time.deltaTime;
        if (timeIntrigger > delay)
        {
            CameraController._instance.SetState(cameraState);
        }
    }

    void OnTriggerExit()
    {
        CameraController._instance.ReleaseState();
        timeIntrigger = 0;
    }


}
