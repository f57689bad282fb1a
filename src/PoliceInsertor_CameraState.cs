/*
 * Places the camera behind the player on the side away from the enemy, distance units out and
 * height units up. It aims at one unit above the enemy along the player's up.
 */
using System;
using UnityEngine;

public class PoliceInsertor_CameraState:CameraState
{
	public float height = 2f, distance = 10f;
	public Enemy_CharacterController enemy;
	
	Vector3 position;
	
	public override void SetPosition ()
	                     {

		Vector3 direction = Level_Controller.player.transform.position - enemy.transform.position;
		// Flattening against the player's up means an enemy directly above or below gives a zero
		// direction. Then the camera sits just above the player.
		direction -= Vector3.Project (direction, Level_Controller.player.transform.up);
		
		direction.Normalize ();
		
		camera_position = Level_Controller.player.transform.position + Level_Controller.player.transform.up * height + direction * distance;
		;
		
		currentVector = -(camera_position - Level_Controller.player.transform.position);
		currentVector -= Vector3.Project (currentVector, Level_Controller.player.transform.up);
		currentVector.Normalize ();
	}
	
	public override void SetTarget ()
	       {
		camera_target = enemy.transform.position + Level_Controller.player.transform.up;
	}
	
	public override void SetGravity ()
	       {
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize ();
	}
}
