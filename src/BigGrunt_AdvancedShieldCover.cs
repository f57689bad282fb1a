/*
 * Offers a shield-cover state when the target is in front of the enemy within angleToCover and
 * closer than distancetoCover. The offer is made at most once per timeToCover of accumulated time.
 */
using UnityEngine;

public class BigGrunt_AdvancedShieldCover : Enemy_AdvancedState
{
	private float timeSinceCover;
	public float timeToCover = 10;
	public float angleToCover = 45;
	public float distancetoCover = 5;
	
	public override float ValueState ()
	{
		// The timer advances on every valuation call, scaled by speedFactor, even when the cover
		// conditions fail.
		timeSinceCover += Time.deltaTime * enemy.speedFactor;
		if(enemy && enemy.isInCamera() && (!checkAgainstFalls || CheckGround()) && Vector3.Angle(Level_Controller.targetPos.position-transform.position,enemy.transform.forward)<angleToCover && Vector3.Distance(Level_Controller.targetPos.position, transform.position) < distancetoCover) {
			if(timeSinceCover > timeToCover) {
				// Resetting the timer means cover is offered again only after another timeToCover
				// has passed.
				timeSinceCover = 0;
				return Random.Range(standardValuation/2, standardValuation);
			} else 
				return 0;
		}
		else 
			return 0;
	}
}
