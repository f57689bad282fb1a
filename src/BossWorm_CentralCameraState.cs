using UnityEngine;
/*
 * Clase que se encarga de manejar la camara en modo centrado.
 * Este modo de la camara solo mira al jugador y lo intenta tener siempre en el centro de la pantalla.
 */
public class BossWorm_CentralCameraState : CameraState {
	
	
	public float distanceToPlayer;
	public float height;
	public float verticalTargetOffset;

	
	public override void SetPosition()
	{
		
		// The shared camera direction is taken from this state's own transform, so the camera's
		// orientation in the scene sets the viewing angle.
		CameraState.currentVector=transform.forward;
		
		
		
		
		// The camera sits distanceToPlayer behind the player along this transform's forward,
		// raised by height in world up, regardless of the player's gravity.
		camera_position=  Level_Controller.player.transform.position- transform.forward*distanceToPlayer+Vector3.up*height;

		
		
	}
	public override void SetTarget()
	{
		
		camera_target= Level_Controller.player.transform.position + Vector3.up*verticalTargetOffset;
		
	}
	
	public override void	SetGravity()
	{
		
		camera_gravity= Level_Controller.player.gravityVector;
		// Only the direction of the player's gravity is kept; its magnitude is dropped.
		camera_gravity.Normalize();
	}
	
	
	
	
}
