/*
 * Drives a launchable object during an attack. It is launched once when the attack's progress
 * passes launchPoint and recalled once when progress passes endLaunchPoint. Both points are
 * fractions of the duration. EndAttack recalls it if the attack ends before the recall point.
 */
using UnityEngine;

public class KatanaSpecial_Light_TeleportAttack : Katana_StandardAttack_State 
{
	public Katanaspecial_Light_TeleportLaunchable launchable;
	public float launchPoint =0.2f;
	public float endLaunchPoint = 0.2f;
	
	
	public bool teleportsEnemy = true;
	
	/// <summary>
	/// Both flags are cleared in SetAttack, so each attack launches and recalls exactly once.
	/// </summary>
	private bool hasLaunched;
	private bool hasReturned;
	
	public override void SetAttack()
	{
		base.SetAttack();
		hasReturned = false;
		hasLaunched = false;
	}
	
	public override void EndAttack()
	{
		base.EndAttack();
		if(!hasReturned)
		{
			// Without this, an attack cut short before endLaunchPoint would leave the launchable
			// out.
			launchable.Return();
		}
	}
	
	public override void UpdateMovement()
	{
		base.UpdateMovement();
		
		// The launch check runs before the return check. With the default 0.2 for both points, the
		// launch and the recall happen on the same frame, in that order.
		if(currentTimeInOperation /duration > launchPoint && !hasLaunched)
		{
			Vector3 v = transform.forward;
			if(target)
			{
				// Aims at the target when there is one. Otherwise it uses the player's facing.
				v = (target.transform.position-transform.position).normalized;
			}
			launchable.Launch(v,teleportsEnemy);
			hasLaunched = true;
		}
		
		if(currentTimeInOperation /duration > endLaunchPoint && !hasReturned)
		{
			launchable.Return();
			hasReturned = true;
		}
	}
	
}
