/*
 * Aims a turret piece each frame, after animation, at Level_Controller.targetPos while its part's
 * enemy has health left. A main turret only yaws: it keeps the stored yaw, strips the target
 * direction's component along its own up axis and slerps toward that flattened direction. A
 * secondary turret only pitches, measured against its parent or alternativeOffset. currentY and
 * currentX carry those angles between frames.
 */
using UnityEngine;

public class Lifter_TurretPointer : MonoBehaviour {

	public Transform target;
	public EnemyPart part;
	public float rotationSpeed=100;
	public bool ismainTurret=true;
	public float currentY=0;
	public float currentX=0;
	public float maxInclination=25;

	[SerializeField]
	private Transform alternativeOffset;

	
	private void Start()
	{
		if(Level_Controller.player)
		{
			target=Level_Controller.player.transform;
		}
	}

	void LateUpdate () {
		if(part&&part.enemy&&part.enemy.currentHealth>0&&Level_Controller.targetPos)
		{
			target=Level_Controller.targetPos;

			if(ismainTurret)
			{
				transform.eulerAngles=new Vector3(transform.eulerAngles.x,currentY,0);;
				Vector3 vec=transform.forward;
				Vector3 vecFinal=target.position-transform.position;	
				vecFinal-=Vector3.Project(vecFinal,transform.up);
				vecFinal.Normalize();
				vecFinal=Vector3.RotateTowards(vec,vecFinal,Mathf.PI/2,1);
				// The slerp fraction turns rotationSpeed from degrees into radians per second; at
				// 100 that is about 1.75 times deltaTime, so about 0.029 of the remaining turn at
				// 60 frames per second.
				transform.rotation=Quaternion.Slerp(transform.rotation,Quaternion.LookRotation(vecFinal,transform.parent.up),rotationSpeed/360*Mathf.PI*2*Time.deltaTime);
				currentY=transform.eulerAngles.y;
			}else
			{
				if(!alternativeOffset)
				{
					MoveRelativeTo(transform.parent);
				}else
				{
					MoveRelativeTo(alternativeOffset);
				}
				
				currentX=transform.localEulerAngles.x;
			}
		}
	}

	private void MoveRelativeTo(Transform relative)
	{
		transform.localEulerAngles=new Vector3(currentX,transform.localEulerAngles.y,0);;
		Vector3 vec=relative.forward;
		Vector3 vecFinal=target.position+target.up*0.5f-transform.position;
		vecFinal-=Vector3.Project(vecFinal,relative.right);
		vecFinal.Normalize();
		vecFinal=Vector3.RotateTowards(vec,vecFinal,Mathf.PI/2,1);
		// Turning stops while the wanted direction is maxInclination degrees or more from the
		// reference's forward.
		if(Mathf.Abs(Vector3.Angle(vecFinal,vec))<maxInclination)
		{
			transform.rotation=Quaternion.Slerp(transform.rotation,Quaternion.LookRotation(vecFinal,Vector3.Cross(vecFinal,relative.right)),rotationSpeed/360*Mathf.PI*2*Time.deltaTime);
		}
	}
}
