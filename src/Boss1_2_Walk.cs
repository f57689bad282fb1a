/*
 * Stationary walk state that moves nothing and only places and turns the model.
 */
using UnityEngine;

public class Boss1_2_Walk : Enemy_AdvancedState {
	
	
	
	public override float ValueState ()
	{
		return standardValuation;
		
	}
	
	
	public override void UpdateMovement ()
	{
		

		
	}
	
	public override void LateUpdateDraw ()
	{
		
		enemy.model.position= enemy.transform.position;
		
		if(activeState){
			
			Vector3 facingDir= enemy.transform.forward; //direction to animate
			Vector3 myUpVector= enemy.transform.up;
			
			// -(forward × up) is the body's local right, so the model faces sideways to the
			// heading, eased from last frame's rotation.
			enemy.model.rotation= Quaternion.Lerp(previousRot,Quaternion.LookRotation(- Vector3.Cross(facingDir,myUpVector), myUpVector),directionInterpolation*Time.deltaTime);
			previousRot= enemy.model.rotation;
			
		}
		
	}
}
