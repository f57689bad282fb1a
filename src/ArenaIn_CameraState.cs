/*
 * Holds the game camera at a fixed offset from the player, on the side toward the current room's
 * centre, aimed at a point `height` above the player. Initialize saves the camera's old pose,
 * places it and caches the player. The Set methods then keep the camera where it is while tracking
 * the player's head and gravity. EndState puts the saved pose back.
 */
using UnityEngine;

public class ArenaIn_CameraState : CameraState 
{
	Vector3 position;
	Vector3 oldPos;
	Quaternion oldRot;
	
	Player_CharacterController player;
	
	public float height = 2.0f;
	public float distance = 10.0f;
	
	public override void Initialize()
	{
		player = Level_Controller.player;
		position = Level_Controller.CurrentRoom.transform.position;
		// Lifts the room centre to the player's head height, so the facing direction below stays
		// level with that point.
		position.y = player.transform.position.y + player.transform.up.y*height;
		
		oldPos = CameraController.GameCamera.transform.position;
		oldRot = CameraController.GameCamera.transform.rotation;
		
		Vector3 v = position - player.transform.position;
		// The vertical part becomes `height` itself, not a difference. For example, a horizontal
		// offset of (3,0,4) with height 2 gives (3,2,4), which is then scaled to length 10.
		v.y = player.transform.up.y*height;
		v.Normalize();
		v *= distance;
		
		CameraController.GameCamera.transform.position = player.transform.position + v;
		CameraController.GameCamera.transform.rotation = Quaternion.LookRotation(player.transform.position + player.transform.up*height - position, player.gravityVector);
	}
	
	public override void SetPosition()
	{
		// Reads back the current transform, so the camera stays where Initialize put it for the
		// whole state.
		camera_position = CameraController.GameCamera.transform.position;
	}
	
	public override void SetTarget()
	{
		camera_target = player.transform.position + player.transform.up*height;
	}
	
	public override void SetGravity()
	{
		camera_gravity = player.gravityVector;
		camera_gravity.Normalize();
	}
	
	public override void EndState()
	{
		CameraController.GameCamera.transform.position = oldPos;
		CameraController.GameCamera.transform.rotation = oldRot;
	}
}
