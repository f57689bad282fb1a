/*
 * Applies a fixed camera state on entering the trigger and again on every stay callback, then
 * releases the camera state on exit.
 */
using UnityEngine;

public class Camera_Trigger_LevelStart : MonoBehaviour
{

    public CameraState cameraState;
    public Transform position;
    private float i;

    void Start()
    {

    }
    void OnTriggerEnter()
    {
        CameraController._instance.SetState(cameraState);
    }

    void OnTriggerStay()
    {
        CameraController._instance.SetState(cameraState);
    }

    void OnTriggerExit()
    {
        CameraController._instance.ReleaseState();
    }


}
