/*
 * The camera used when the player dies. Initialize turns on DeathCamera and copies the game camera
 * into it. It draws one depth above, clears only depth so the game image stays underneath, and
 * renders only partsToRender. Initialize also starts the effect particles unless they are already
 * playing. Each frame SetPosition pulls the camera outward along currentVector and keeps the
 * effect two units behind the player on that line.
 */
using System;
using UnityEngine;

public class Death_CameraState : CameraState
{
	public float distance = 7f, height = 2f, rotInterpolator = 1;
    public LayerMask partsToRender;
    public GameObject effect;

	Vector3 previousPosition;
	float currentTarget;
	float camera_InputThreshold = 0.05f;
	float time = 0;

	public override void Initialize ()
	{
		time = 0;
		CameraController.DeathCamera.gameObject.SetActive(true);
		CameraController.DeathCamera.CopyFrom (CameraController.GameCamera);
		CameraController.DeathCamera.depth = CameraController.GameCamera.depth + 1;
		CameraController.DeathCamera.clearFlags = CameraClearFlags.Depth;
        CameraController.DeathCamera.cullingMask = partsToRender.value;

        // Execute the effect
        if (!effect.GetComponent<ParticleSystem>().isPlaying)
        {
            effect.GetComponent<ParticleSystem>().Play();
        }

	}

	public override void SetPosition ()
	{
		time += Time.deltaTime;
		Vector3 v = currentVector;

		// Rotate the velocity towards the up vector
		float angle = Vector3.Angle (currentVector, currentVector - Vector3.Project (currentVector, Level_Controller.player.transform.up));
		angle = Mathf.Lerp (angle, 0, rotInterpolator * Time.deltaTime);
		Quaternion rot = Quaternion.AngleAxis (angle, Vector3.Cross (currentVector, currentVector - Vector3.Project (currentVector, Level_Controller.player.transform.up)));
		v = rot * v;
		v.Normalize ();

		// Lineal interpolation
		Vector3 position = currentVector * (distance + distance * 2 * time / Game_Controller.timeToTriggerDeath) + camera_target;

		// Set flat vector, for better visualization of the input while camera moves
		Level_Controller.player.currentState.moveDir = currentVector;
		
		camera_position = position;

        effect.transform.position = Level_Controller.player.transform.position - currentVector * 2;
	}

	public override void SetTarget ()
	{
		// The Lerp weight cos(-pi/2 + pi/2 * current_Time / interpolator) is 0 at the start and 1
		// when current_Time equals interpolator, so currentTarget eases up to height.
		currentTarget = Mathf.Lerp (currentTarget, height, Mathf.Cos (-Mathf.PI / 2 + Mathf.PI / 2 * current_Time / interpolator));
		camera_target = Level_Controller.player.model.position + Level_Controller.player.model.up * currentTarget;
	}

	public override void SetGravity ()
	{
		camera_gravity = Level_Controller.player.model.up;
		camera_gravity.Normalize ();
	}
}
