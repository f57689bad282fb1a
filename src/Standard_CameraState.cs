/*
 * The main third-person orbit camera. currentVector points from the camera toward the target. Each
 * SetPosition yaws it by stick x plus an automatic correction from the player's sideways speed,
 * and pitches it by stick y. It keeps its angle to world up between minimumAngle and maxAngle,
 * then places the camera behind camera_target. When isCombatEnabled, timeInCombat rises while
 * enemies are close and falls twice as fast otherwise. That counter scales distance, height and
 * speeds, and the interpolator switches to combatInterpolator during combat.
 */
using System;
using UnityEngine;

public class Standard_CameraState : CameraState
{
	Vector3 previousPosition;
	public AnimationCurve correctionCurve;
	
	private float correctionTimer;
	private Vector3 correctionVector;
	public float verticalTargetOffset;

	protected float timeInCombat;


    float camera_InputThreshold = 0.05f;

	public float distance = 4f, height = 1f;
	public float Xspeed = 1f, XMovementCorrection = 10f, correctionTime = 1f, correctionMagnitude = 1f;
	public float Yspeed = 1f;

	public float minimumAngle = 50f, maxAngle = 120f;
	public float resetOffSet = 1f;

	public bool isCombatEnabled;
	protected float normalInterpolator;
	public float combatInterpolator;

    public bool camResetEnabled;

    InputBeat cameraCentreBeat = new InputBeat { cameraActionPressed = true };

	public float combat_mod_distance = 1f, combat_mod_height = 1f, combat_mod_Xspeed = 1f, combat_mod_XMovementCorrection = 1f;
	public float maxenemies = 5f;
	public float timeToCombat=1;
	float mod_distance = 1f, mod_height = 1f, mod_Xspeed = 1f, mod_XMovementCorrection = 1f;

	void Start ()
	{
        if (currentVector == Vector3.zero)
		{
			currentVector = Level_Controller.player.transform.position - CameraController.GameCamera.transform.position;
			currentVector.Normalize ();
		}

		// Keeps the inspector value so SetPosition can restore it when combat ends.
		normalInterpolator = interpolator;
	}

	public override void Initialize ()
	{
		// Flattens the vector and tilts it down by resetOffSet. With resetOffSet 1 and a
		// horizontal unit vector, the result points 45 degrees down, which places the camera above
		// the target.
		currentVector = currentVector - Vector3.Project (currentVector, Vector3.up) - Vector3.up * resetOffSet;
		currentVector.Normalize ();
	}


	public override void DoCameraTap ()
	{
        if (camResetEnabled)
            CentreCamera();
	}

	public override void SetPosition ()
	{

		if (isCombatEnabled && CameraController.enemiesClose)
		{
			timeInCombat += Time.deltaTime;
			// Both combat branches turn this base flag off. When isCombatEnabled is false, neither
			// branch runs, so the interpolator and timeInCombat keep their values.
			advancedEnvironmentCompensation = false;
			if(timeInCombat>timeToCombat)
			{
				timeInCombat = timeToCombat;
			}
			interpolator = combatInterpolator;
		} else if (isCombatEnabled && !CameraController.enemiesClose)
		{
			timeInCombat -= Time.deltaTime*2;
			if (timeInCombat < 0)
			{
				timeInCombat = 0;
			}
			advancedEnvironmentCompensation = false;
			interpolator = normalInterpolator;
		}

		// Example: timeToCombat 1, timeInCombat 0.5 and combat_mod_distance 1 give mod_distance
		// 1.5, so the camera sits 50% further away.
		mod_distance = 1f + combat_mod_distance * Mathf.Clamp01(timeInCombat/timeToCombat);
		mod_height = 1f + combat_mod_height * Mathf.Clamp01 (timeInCombat / timeToCombat);
		mod_Xspeed = 1f + combat_mod_Xspeed * Mathf.Clamp01 (timeInCombat / timeToCombat);
		mod_XMovementCorrection = 1f + combat_mod_XMovementCorrection * Mathf.Clamp01 (timeInCombat / timeToCombat);;
		


		Vector3 v = currentVector;
		if (current_Time == 0)
		{
			previousPosition = transform.position;
		}

		// Created direction vector based on input
		Vector2 input = GameInput.GetCameraInput ();
		
		// Stick input below 0.05 counts as none. Any real input resets correctionTimer, so the
		// automatic correction starts again from zero after manual control.
		if (input.magnitude < camera_InputThreshold)
		{
			input = Vector2.zero;
		} else
		{
			correctionTimer = 0;
		}

		Vector3 dif = Vector3.Project (Level_Controller.player.RigidBody.velocity, CameraController.GameCamera.transform.right);
		// dif holds the player's velocity along the camera's right axis, in camera space, so dif.x
		// is sideways speed.
		dif = CameraController.GameCamera.transform.InverseTransformDirection (dif);

		Vector3 vertical = Vector3.Project (Level_Controller.player.RigidBody.velocity, CameraController.GameCamera.transform.up);
		vertical = CameraController.GameCamera.transform.InverseTransformDirection (vertical);

        // Note: There might be another way to know if the player is running or walking
        if (vertical.y < 0f
            && (Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK
			|| Level_Controller.player.currentState.stateType == CharacterState.StateType.RUN))
        {
            // While the player walks or runs with a downward camera-space speed, that speed is
            // added to the sideways term in the sign it already has.
            dif = new Vector3(dif.x + Mathf.Sign(dif.x) * Mathf.Abs(vertical.y), 0f, 0f);
        } else
        {
            dif = new Vector3(dif.x, 0f, 0f);
        }

		float TimeScale = TimeWrapper.ModifiedTimeScale;

        // correctionTimer grows while sideways speed is at least correctionMagnitude. Below that
        // it drains five times faster, and it is clamped to 0 to correctionTime.
        if (dif.magnitude < correctionMagnitude)
        {
			correctionTimer -= Time.deltaTime / TimeScale * 5f;
        } else
        {
			correctionTimer += Time.deltaTime / TimeScale;
		}

        if (correctionTimer < 0)
        {
            correctionTimer = 0;
        }

        if (correctionTimer > correctionTime)
        {
            correctionTimer = correctionTime;
        }

		// The curve is sampled at correctionTimer / correctionTime, which runs from 0 to 1. The
		// factor 100 * deltaTime is about 1.67 at 60 fps with TimeScale 1, and Lerp clamps it to
		// 1.
		correctionVector = Vector3.Lerp (correctionVector, dif * correctionCurve.Evaluate (correctionTimer / correctionTime), 100 * Time.deltaTime / TimeScale);

		// vector magnitude will depend on the time invested on the camera correction
		// Axis that will be rotater by input x
		float rotX = input.x * Xspeed * mod_Xspeed * Time.deltaTime / TimeScale + correctionVector.x * Time.deltaTime / TimeScale * XMovementCorrection * mod_XMovementCorrection;

		// Axis that will be rotater by input y
		float rotY = input.y * Yspeed * Time.deltaTime / TimeScale;

		Quaternion rot = Quaternion.AngleAxis (rotX, Vector3.up);
		v = rot * v;

		float a = Vector3.Angle (v, Vector3.up);

		// When the stick pitch would leave the allowed range, rotY is replaced by a fixed -1 or +1
		// degree.
		if (a + rotY < minimumAngle)
		{
			rotY = -1;

		}
		if (a + rotY > maxAngle)
		{
			rotY = 1;
		}

		rot = Quaternion.AngleAxis (rotY, Vector3.Cross (v, Vector3.up));
		v = rot * v;
		a = Vector3.Angle (v, Vector3.up);
		
		if (a > maxAngle)
		{
			// RotateTowards by (a - maxAngle) radians pulls v back to maxAngle. Below minimumAngle
			// that difference is negative, and a negative step turns v away from up, back to
			// minimumAngle.
			v = Vector3.RotateTowards (v, Vector3.up, Mathf.PI / 180f * (a - maxAngle), 1f);
		} else if (a < minimumAngle)
		{
			v = Vector3.RotateTowards (v, Vector3.up, Mathf.PI / 180f * (a - minimumAngle), 1f);
		}
		
		currentVector = v;
		
		// Cross(Cross(v, up), v) is perpendicular to v and leans toward up, so height lifts the
		// camera across the view line. Subtracting verticalTargetOffset cancels the offset added
		// in SetTarget, so distance is measured from the player's position.
		Vector3 direction = currentVector * (-distance * mod_distance) + camera_target - Vector3.up * verticalTargetOffset + Vector3.Cross (Vector3.Cross (currentVector, Vector3.up), currentVector).normalized*height*mod_height;
		
		camera_position = direction;
		
	}

	public override void SetTarget ()
	{
		camera_target = Level_Controller.player.transform.position + Vector3.up * verticalTargetOffset;
	}

	public override void SetGravity ()
	{
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize ();
	}

	public void CentreCamera ()
	{
        // Replaces the horizontal part with the player's forward and keeps the y of currentVector.
        // For example, forward (0,0,1) with y -0.5 normalises to about (0,-0.45,0.89).
        currentVector = (Level_Controller.player.transform.forward + new Vector3(0f, currentVector.y, 0f)).normalized;
	}
}
