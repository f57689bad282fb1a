/*
 * Aims the enemy-tracking camera at the scene's Quassy_Enemy, or at nothing when none is found.
 */
using UnityEngine;

public class Boss3_CameraState : EnemyTrackCameraState
{
    protected override Transform GetTransformToFollow()
    {
        Quassy_Enemy q = FindObjectOfType<Quassy_Enemy>();
        if (q != null) return q.transform;

        return null;
    }
}
