/*
 * Turns a head toward the target position while the owning enemy walks, and resets the head to
 * face backward in every other state. LateUpdate runs after the body moves.
 */
using UnityEngine;

public class SmallBot_HeadPointer : MonoBehaviour {
	
	public Transform target;
	public EnemyPart part;
	public float rotationSpeed = 100;
	
	void Start () {
		if(Level_Controller.player)
			target = Level_Controller.player.transform;
	}
	
	
	
	void LateUpdate () {
		
		// Any missing link in the chain, or a state other than WALK, falls through to the reset.
		if(part && part.enemy && part.enemy.currentState  && part.enemy.currentState.type == EnemyState.StateType.WALK && Level_Controller.targetPos) {
			
			Vector3 a = transform.parent.forward;
			// The aim point is raised by upDir above the target position.
			Vector3 b = Level_Controller.targetPos.position + part.enemy.currentState.upDir - transform.parent.position;
			// Limits the look direction to at most 90 degrees from the parent's forward.
			b = Vector3.RotateTowards(a,b,Mathf.PI/2,1);
			// The head only turns while the look direction is more than 30 degrees from the
			// parent's up.
			if(Vector3.Angle(b,transform.parent.up) > 30) {
				// Looks along -b, and the Slerp factor is rotationSpeed converted to radians,
				// times deltaTime.
				transform.rotation = Quaternion.Slerp(transform.rotation,Quaternion.LookRotation(-b,transform.parent.up),rotationSpeed/360*Mathf.PI*2*Time.deltaTime);
			}
		}
		else {
			// The rest pose is turned 180 degrees about Y.
			transform.localEulerAngles = new Vector3(0,180,0);
		}
	}
}
