/*
 * Puts the camera beside the player, a short way off and square to the line toward the nearest
 * enemy within 15 units. With no enemy in range it uses a random offset. Initialize fixes the
 * anchor `orig` and the offset `v` once. SetPosition and SetTarget then derive everything from
 * those two values, so the camera stays anchored at the player's starting position even if the
 * player moves.
 */
using UnityEngine;

public class ArenaOut_CameraState : CameraState 
{
	Vector3 oldPos;
	Quaternion oldRot;
	
	Vector3 v;
	public Vector3 orig;
	public LayerMask groundLayer;
	
	Player_CharacterController player;
	
	public float height = 1.0f;
	public float distance = 2.5f;
	
	Vector3 TargetPoint
	{
		get { return orig + Vector3.up*height; }
	}

	public override void Initialize()
	{
		interpolator = 1;
		
		orig = Level_Controller.player.transform.position; 
		
		oldPos = CameraController.GameCamera.transform.position;
		oldRot = CameraController.GameCamera.transform.rotation;
		
		// Find the closest enemy to the player
		Enemy_CharacterController target = null;
		// The squared radius is compared with sqrMagnitude, so no square root is needed. 15*15 =
		// 225 matches the 15-unit search sphere.
		float dist = (float)(15*15);
		Collider[] colliders = Physics.OverlapSphere(Level_Controller.player.transform.position, 15.0f, ~LayerMask.NameToLayer("Enemies"));
		foreach(Collider c in colliders)
		{
			Enemy_CharacterController ecc = c.GetComponent<Enemy_CharacterController>();
			if(ecc != null)
			{
				Vector3 v2 = Level_Controller.player.transform.position - c.transform.position;
				float d = v2.sqrMagnitude;
				
				if(d < dist)
				{
					dist = d;
					target = ecc;
				}
			}
		}
		
		// Pick an area offset from the target
		if(target == null)
		{
			// No enemy was found, so a random point within `distance` (2.5) of the target point is
			// used.
			v = Random.insideUnitSphere*distance;
		}
		else
		{
			Vector3 v2 = Level_Controller.player.transform.position - target.transform.position;
			v2.Normalize();
			// This sideways axis is perpendicular to both the player-to-enemy direction and the
			// surface normal.
			Vector3 side = Vector3.Cross(v2, Level_Controller.player.currentNormal);
			
			// Raycast, to make sure we aren't putting the camera where it doesn't belong
			bool found = false;
			int tries = 0;
			while(!found && tries < 4)
			{
				tries++;
				// Spins the side axis about the normal by a random whole-degree angle from 0 to
				// 359. The result has length `distance`.
				Vector3 candidate = Quaternion.AngleAxis((float)Random.Range(0, 360), Level_Controller.player.currentNormal)*side*distance;
				// A candidate is kept only if a ray from the player's head, one unit longer than
				// the offset, hits nothing on groundLayer.
				if(!Physics.Raycast(Level_Controller.player.transform.position + Level_Controller.player.transform.up*height, candidate, candidate.magnitude + 1.0f, (int)groundLayer))
				{
					v = candidate;
					found = true;
				}
			}
			
			if(!found)
			{
				// After four blocked tries, the unrotated side offset is used without a check.
				v = side*distance;
			}
		}
		
		CameraController.GameCamera.transform.position = TargetPoint + v;
		CameraController.GameCamera.transform.rotation = Quaternion.LookRotation(Level_Controller.player.transform.position + Level_Controller.player.transform.up*height - CameraController.GameCamera.transform.position, Level_Controller.player.gravityVector);
	}
	
	public override void SetPosition()
	{
		// This is a fixed offset from the frozen anchor, not from the player's live position.
		camera_position = TargetPoint + v;
	}
		
	public override void SetTarget()
	{
		camera_target = TargetPoint;
	}
		   
	public override void SetGravity()
	{
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize();
	}
}
