/*
 * While aiming, eases the cannon toward a point 0.5 units up from the target; otherwise it eases
 * back to the parent's rotation.
 */
using UnityEngine;

public class Boss1_2_CannonPointer : MonoBehaviour {

	public bool aiming;
	public float rotationSpeed = 100;
	
	void LateUpdate () 
	{
		// The double cross gives an up vector perpendicular to the aim. The blend rate is
		// rotationSpeed*π/360 per second, about 0.87 at 100.
		if(aiming)
		transform.rotation = Quaternion.Slerp(transform.rotation,Quaternion.LookRotation(Level_Controller.targetPos.position+Level_Controller.targetPos.up/2-transform.position,Vector3.Cross(Vector3.Cross(transform.up,Level_Controller.targetPos.position+Level_Controller.targetPos.up/2-transform.position),Level_Controller.targetPos.position+Level_Controller.targetPos.up/2-transform.position)),rotationSpeed/360*Mathf.PI*Time.deltaTime);
		else
			transform.rotation = Quaternion.Slerp(transform.rotation,transform.parent.rotation,rotationSpeed/360*Mathf.PI*Time.deltaTime);
	}
}
