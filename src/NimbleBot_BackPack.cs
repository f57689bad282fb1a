/*
 * Builds charge in each FixedUpdate through UpdateBackpack while attached to an enemy, scaled by
 * its speedFactor; IsCharged holds once chargeTime is reached, and Shoot or NoShoot restart from
 * zero.
 */
using UnityEngine;

public class NimbleBot_BackPack : BackPackHolder {

	/// <summary>
	/// The time to take to shoot the flag.
	/// </summary>
	public float chargeTime=4;
	private float timeCharged=0;
	

	public bool IsCharged
	{
		get
		{

			return (timeCharged>=chargeTime);
		}
	}

	public override void UpdateBackpack()
	{
		if(enemy)
		{
			timeCharged+=Time.deltaTime*enemy.speedFactor;
		}
	}

	public virtual void Shoot(Transform direction,Vector3 position)
	{
		
		timeCharged=0;
	}

	public virtual void NoShoot()
	{
		
		timeCharged=0;
	}

	public virtual Enemy_CharacterController GetTargetEnemy()
	{
		return null;
	}
}
