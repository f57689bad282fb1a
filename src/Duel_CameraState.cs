/*
 * Camera state for a duel shot that cuts through three phases by elapsed time. In the first third
 * it looks at the target from the gun side. In the middle third it looks back at the gun from in
 * front of it. Afterwards it frames the target again, placed relative to the player's position.
 */
using UnityEngine;

public class Duel_CameraState : CameraState
{
    public Vector3 targetPosition;
    public Vector3 gunPosition;
    public float duelTime = .2f;
    /// <summary>
    /// Initialize resets this timer and SetPosition advances it, so SetTarget reads whatever value
    /// SetPosition last left.
    /// </summary>
    private float duelTimer;

    public float distToTargetMax = 2;
    public float distToTargetMin = 1;
    public float distToPlayerMax = 3;
    public float distToPlayerMin = 2;

    public Player_CharacterController player;

    public override void Initialize()
    {
        duelTimer = 0;
    }

    public override void SetPosition()
    {
        Vector3 direction = targetPosition - gunPosition;
        direction.Normalize();

        duelTimer += Time.deltaTime * player.speedFactor;

        Vector3 pos;
        // A timer exactly at duelTime/3 or 2*duelTime/3 falls through to the last branch.
        if (duelTimer < duelTime / 3)
        {
            CameraState.currentVector = direction;
            // For example, with duelTime .2 and a timer of .03 the factor is 1 - .03/.1 = .7, so
            // the camera sits 1.7 units from targetPosition toward the gun.
            pos = targetPosition - direction * distToTargetMin  - direction * (distToTargetMax - distToTargetMin) * (1 - duelTimer / (duelTime / 2));
        }
        else if (duelTimer > duelTime / 3 && duelTimer < 2 * duelTime / 3)
        {
            CameraState.currentVector = -direction;
            pos = gunPosition + direction * distToPlayerMin + direction * (distToPlayerMax - distToPlayerMin) * ((duelTimer - duelTime / 2) / (duelTime / 2));
        }
        else
        {
            CameraState.currentVector = direction;
            pos = Level_Controller.player.transform.position - direction * distToTargetMin - direction * (distToTargetMax - distToTargetMin) * (1 - duelTimer / (duelTime / 2));
        }

        camera_position = pos;
    }

    public override void SetTarget()
    {
        if (duelTimer < duelTime / 3)
        {
            camera_target = targetPosition;
        }
        else if (duelTimer > duelTime / 3 && duelTimer < 2 * duelTime / 3)
        {
            camera_target = gunPosition;
        }
        else
        {
            camera_target = targetPosition;
        }
    }

    public override void SetGravity()
    {
        // The camera's up direction follows the player's current state rather than world up.
        camera_gravity = player.currentState.upDir;
        camera_gravity.Normalize();
    }
}
