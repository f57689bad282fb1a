/*
 * Camera state that follows the first Boss1_1_Enemy found in the scene, or nothing if there is
 * none.
 */
using UnityEngine;

public class Boss1_CameraState : EnemyTrackCameraState {

	protected override Transform GetTransformToFollow ()
	{
		Boss1_1_Enemy temp = FindObjectOfType<Boss1_1_Enemy>();
		if(temp != null)
			return temp.transform;
		return null;
	}


}
