/*
 * Holds the enemy still while it turns toward the player at a limited rate. It spawns a copy of
 * the weapon trail partway through the state and stops its emission near the end. The valuation is
 * a random score when the enemy is on camera and at least one attack reports the player within
 * reach.
 */
using UnityEngine;

public class BigGrunt_Punch_EnemyState : EnemyState 
{
	public GameObject trail;
	private float rotationSpeed = 20f;
	private GameObject currentTrail;
	
	public override void AwakeBehaviour() {
	}
	
	public override void SetBehaviour()
	{
		upDir = enemy.gravityVector;
		// Takes the first object tagged Player. Indexing an empty result throws.
		target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
		moveDir = transform.forward;
	}
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{	
			enemy.RigidBody.velocity = Vector3.zero;
			
			Vector3 currentTargetDir = target.position - transform.position;
			currentTargetDir -= Vector3.Project(currentTargetDir, currentNormal);
			// rotationSpeed is in degrees per second, converted to radians: 20 gives about 0.35
			// rad/s, scaled by speedFactor.
			moveDir = Vector3.RotateTowards(moveDir, currentTargetDir, ((rotationSpeed / 360) * Mathf.PI * 2) * enemy.speedFactor * Time.deltaTime, 0);
			
			float attackRotation = (0.3f - (Vector3.Angle(moveDir, currentTargetDir)) / 360) * 2;
			
			if (attackRotation < 0)
			{
				attackRotation = 0;
			}
			
			// The trail copy appears after half the duration (2/4), with the template's parent and
			// pose. Emission stops after 92% (4.6/5). The currentTrail check keeps this to a
			// single copy per state instance.
			if(currentTimeInOperation > 2 * duration/4 && !currentTrail && trail){
				currentTrail = Instantiate(trail) as GameObject;
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}else if(currentTimeInOperation > 4.6f * duration/5 && currentTrail){
				currentTrail.GetComponent<WeaponTrail>().emit = false;
			}
		}
	}
	
	public override float ValueState()
	{
		if (enemy)
		{

			if(enemy.isInCamera())
			{
				
				bool hit = false;
				
				foreach(EnemyAttack att in attacks)
				{
					// Any attack whose reach check succeeds counts.
					hit |= att.CheckPlayerAtCollision();
				}
				if ( hit )
				{
					// A reachable player scores between half and the full standardValuation.
					return Random.Range(standardValuation/2, standardValuation);
				}
				
				return 0.0f;
			}
		}
		
		return 0.0f;
	}
	
	public override void EndBehaviour()
	{
		// Stops trail emission if the state ends before the late cutoff.
		if(currentTrail){
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}
	}
}
