/*
 * Places the camera on the line from the boss through the player, beyond the player. It looks at
 * the player, or at t when t is set, and takes its gravity from the player.
 */
using UnityEngine;

public class Boss1_2_CameraState : CameraState 
{
	public float height = 2.0f;
	public float distance = 3.0f;
	public float targetheight = 2;
	public Transform t;
	public float fieldOfView = -1;
	private Boss1_2_Enemy boss;
	public float minimumDistance = 10;
	public float maximumAngle = 45;
	private Vector3 posVector = Vector3.forward;
	
	public override void Initialize()
	{
		if(fieldOfView>0)
		{
		CameraController.GameCamera.fieldOfView = fieldOfView;
		}
	}
	
	private void Start ()
	{
		boss = FindObjectOfType<Boss1_2_Enemy>();
	}
	
	public override void SetPosition()
	{
		if (boss==null)
		{
			boss = FindObjectOfType<Boss1_2_Enemy>();
		}
		else
		{
			// Under 1 unit apart the direction keeps its old value, since normalizing a near-zero
			// offset is unstable.
			if(Vector3.Distance(Level_Controller.player.transform.position,boss.transform.position)>1)
			posVector = (Level_Controller.player.transform.position-boss.transform.position).normalized;
			// The side only updates while the player is within maximumAngle of the boss's forward.
			if (Vector3.Angle(posVector,boss.transform.forward)<maximumAngle)
			{ 
				currentVector = -posVector;
			}
			float dis = Vector3.Distance(Level_Controller.player.transform.position,boss.transform.position);
			if(dis < minimumDistance)
				dis = minimumDistance;
			
			// Example: a player 4 units away with minimumDistance 10 and distance 3 puts the
			// camera 13 units from the boss, raised by height.
			camera_position = boss.transform.position - currentVector*(dis+distance) +  Level_Controller.player.transform.up * height;
		}
	}
	
	public override void SetTarget()
	{
		if (!t)
		{
			camera_target = Level_Controller.player.transform.position +  Level_Controller.player.transform.up * targetheight ;
		}
		else
		{
			camera_target = t.position +  t.up * height;
		}
	}
	
	public override void SetGravity()
	{
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize();
	}
}
