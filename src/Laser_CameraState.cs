/*
 * Places the camera at a fixed offset along localTransform's own axes, aims it one unit along that
 * transform's forward, and takes gravity from its up axis.
 */
using UnityEngine;

public class Laser_CameraState : CameraState {

	public UnityEngine.Vector3 cameraLocalPosition;
	public UnityEngine.Transform localTransform;
    public float intTime = 0.35f;
    float intTimer;


	public override void Initialize(){
		
	}

	public override void SetPosition(){

        // Works like applying cameraLocalPosition through localTransform's rotation, but the
        // transform's scale is ignored.
        Vector3 camPos = localTransform.position + cameraLocalPosition.x * localTransform.right
            + cameraLocalPosition.y * localTransform.up + cameraLocalPosition.z * localTransform.forward;

		camera_position = camPos;
	}

	public override void SetTarget(){
		camera_target = camera_position + localTransform.forward;
	}

	public override void SetGravity(){
		camera_gravity = localTransform.up;
		camera_gravity.Normalize();
	}
}
