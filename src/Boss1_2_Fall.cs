/*
 * Fall state with a zero score, entered only by direct calls. Blockers are off while it runs.
 * UpdateMovement calls SetWalk, and so do ground contacts after 0.15 s.
 */
using UnityEngine;

public class Boss1_2_Fall : Enemy_AdvancedState
{
	public override float ValueState ()
	{
		return 0;
	}
	
	public override void UpdateMovement()
	{
		enemy.SetWalk();
	}
	
	public override void LateUpdateDraw()
	{
		enemy.model.position = enemy.transform.position;
		
		if (activeState)
		{
			Vector3 newDir = enemy.transform.forward;
			Vector3 newUp = enemy.transform.up;
	
			// -Cross(forward, up) is the transform's right axis, so the model is eased toward
			// facing along it.
			enemy.model.rotation = Quaternion.Lerp(previousRot,Quaternion.LookRotation(-Vector3.Cross(newDir,newUp),newUp),directionInterpolation*Time.deltaTime);
			previousRot = enemy.model.rotation;
		}
	}
		
	public override void SetAdvancedState ()
	{
		DeActivateBlockers();
	}
	
	public override void EndAdvanceState ()
	{
		ActivateBlockers();
	}
	
	public override void GroundCollision(Collision collision)
	{
		// Contacts in the first 0.15 s are ignored. After that each contact sets the ground
		// normal, and the last one is kept.
		if (currentTimeInOperation > 0.15f)
		{
		foreach(ContactPoint contact in collision.contacts)
		{
			{
				Vector3 tempNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
				currentNormal = tempNormal;
				enemy.SetWalk();
			}
		}
		}
	}
	
	public override void GroundCollisionStay (Collision collision)
	{
		if (currentTimeInOperation > 0.15f)
		{
		foreach(ContactPoint contact in collision.contacts)
		{
			{
				Vector3 tempNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
				currentNormal = tempNormal;
				enemy.SetWalk();
			}
		}
		}
	}
}
