/*
 * A stationary slash. On entry it targets the first Player-tagged object. Each update it holds the
 * body still, turns moveDir toward the flattened target direction, and spawns a copy of the trail
 * template once 60% of duration has passed. Trail emission stops after duration or when the state
 * ends. ValueState offers the state only when it is inactive and at least one attack reports the
 * player within reach.
 */
using UnityEngine;

public class BigGrunt_ChainSaw_Slash_EnemyState : EnemyState {

	private float rotationSpeed = 20f;

	public GameObject trail;

	public override void SetBehaviour ()
	{
		
		upDir = enemy.gravityVector;
		// Indexing [0] needs at least one object tagged Player, or it throws
		// IndexOutOfRangeException.
		target = GameObject.FindGameObjectsWithTag ("Player") [0].transform;
		moveDir = transform.forward;
		
	}
	
	public override void UpdateBehaviour ()
	{
		
		if (activeState) {
			
			
			enemy.RigidBody.velocity = Vector3.zero;
			
			Vector3 targetDir = target.position - transform.position;
			
			// Flattened onto the current ground plane, so height differences do not tilt the turn.
			targetDir -= Vector3.Project (targetDir, currentNormal);
			
			
			//rotate towards the player
			moveDir = Vector3.RotateTowards (moveDir, targetDir, (rotationSpeed / 360) * (3.1415926f * 2) * enemy.speedFactor * Time.deltaTime, 0);
			float dot = (0.3f - (Vector3.Angle (moveDir, targetDir) / 360)) * 2;
			if(dot < 0){
				dot = 0;
			}

			// 2.4/4 is 0.6 of duration, e.g. 0.6 s when duration is 1. The copy takes the
			// template's parent, position and rotation so it follows the weapon, and it is made
			// only while no current trail exists.
			if(currentTimeInOperation > (2.4 * duration/ 4) && !currentTrail && trail){
				currentTrail = Instantiate(trail) as GameObject;
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}else if(currentTimeInOperation > (duration)&& currentTrail){
				currentTrail.GetComponent<WeaponTrail>().emit = false;
			}
			
			
		}
	}

	public override float ValueState ()
	{
		if (enemy && enemy.isInCamera ()) {
			
			bool check = false;
			// Any attack whose reach check succeeds counts.
			foreach (EnemyAttack attack in attacks) {
				check |= attack.CheckPlayerAtCollision();
			}
			if(check && !activeState)
				return Random.Range (standardValuation / 2, standardValuation);
			
			else
				return 0f;
			
			
		}
		return 0;
	}

	private GameObject currentTrail;

	public override void EndBehaviour ()
	{
		// Stops the trail's emission if the state ends before the duration check above does.
		if (currentTrail) {
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}
	}
	

}
