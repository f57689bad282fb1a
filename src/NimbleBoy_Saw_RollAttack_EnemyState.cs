/*
 * Drives a rolling saw charge. Each frame the enemy turns toward the level's target at a capped
 * rate, stays on the ground plane and moves at a curve-shaped speed over the state's duration.
 * Weapon trails are cloned once a quarter of the duration has passed. They stop emitting after the
 * duration or when the state ends. ValueState offers the attack only while the enemy is on camera
 * and the target is ahead within activationAngle and closer than activationDistance.
 */
using UnityEngine;

public class NimbleBoy_Saw_RollAttack_EnemyState : EnemyState {

	public float rotationSpeed = 150;
	public float movementMagnitude = 5;
	public float activationAngle = 45;
	public float activationDistance = 10;
	
	public GameObject LTrail;
	public GameObject RTrail;
	private GameObject currentTrail_L;
	private GameObject currentTrail_R;
	
	public AnimationCurve movementCurve;
	
	public NimbleBoy_Saw_RollAttack_EnemyState()
	{

	}
	
	public override void InitializeBehaviour()		
	{
		enemy = (Enemy_CharacterController)transform.parent.GetComponent<Enemy_CharacterController>();
	}

	public override void SetBehaviour()
	{
		DeActivateBlockers();
		target = Level_Controller.targetPos;
	}
	
	public override void UpdateBehaviour()
	{
		if(activeState)
		{
			upDir = enemy.gravityVector;
			upDir.Normalize();
			
			// The ground normal is re-sampled each frame, probing from the enemy along the
			// previous normal.
			currentNormal = GetGroundNormal(enemy.transform.position, enemy.transform.position + currentNormal);
			
			Vector3 dir = target.position - transform.position;
			
			// rotationSpeed in degrees per second is converted to radians: 150/360 * 2π ≈ 2.62
			// rad/s, times speedFactor and deltaTime. A magnitude delta of 0 keeps moveDir's
			// length.
			moveDir = Vector3.RotateTowards(moveDir, dir, (rotationSpeed / 360) * Mathf.PI * (2) * enemy.speedFactor * Time.deltaTime, 0);
			
			// Flattening onto the ground plane and then normalizing leaves the speed set only by
			// the curve.
			moveDir -= Vector3.Project(moveDir, currentNormal);
			
			moveDir.Normalize();
			
			// The movement curve is sampled at the fraction of duration elapsed.
			enemy.RigidBody.velocity = moveDir * movementCurve.Evaluate(currentTimeInOperation / duration) * movementMagnitude * enemy.speedFactor;
			
			// Each trail is cloned once, after a quarter of the duration, under its template's
			// parent and with the template's pose.
			if(currentTimeInOperation > duration / 4)
			{				
				if(!currentTrail_L)
				{
					currentTrail_L = (GameObject)Instantiate(LTrail);
					
					currentTrail_L.transform.parent = LTrail.transform.parent;
					currentTrail_L.transform.position = LTrail.transform.position;
					currentTrail_L.transform.rotation = LTrail.transform.rotation;
					
					currentTrail_L.GetComponent<WeaponTrail>().StartTrail();
					
				}
				
				if(!currentTrail_R)
				{
					currentTrail_R = (GameObject)Instantiate(RTrail);
					
					
					currentTrail_R.transform.parent = RTrail.transform.parent;
					currentTrail_R.transform.position = RTrail.transform.position;
					currentTrail_R.transform.rotation = RTrail.transform.rotation;
					
					
					currentTrail_R.GetComponent<WeaponTrail>().StartTrail();
					
				}
			}
			
			// Past the duration, the trails stop emitting even though the state may still be
			// running.
			if(currentTimeInOperation > duration)
			{
				if(currentTrail_L)
				{
					currentTrail_L.GetComponent<WeaponTrail>().emit = false;
					
				}
				
				if(currentTrail_R)
				{
					currentTrail_R.GetComponent<WeaponTrail>().emit = false;
				}
			}
		} 
	}
	
	public override float ValueState()
	{
	
		if(enemy && enemy.isInCamera())
		{	
		
			// The angle is measured between the current facing and the target. With the defaults,
			// the target must be less than 45° off and less than 10 units away to score a random
			// value between half and full standardValuation.
			if(Vector3.Angle(moveDir, Level_Controller.targetPos.position - transform.position)< activationAngle)
			{
				if((Level_Controller.targetPos.position - transform.position).magnitude < activationDistance)
				{
					return Random.Range(standardValuation/2, standardValuation);
				}
				else 
				{
					return 0;
				}
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return 0;
		}
	}

	public override void EndBehaviour()
	{
		ActivateBlockers();
		
		if(currentTrail_L)
		{
			currentTrail_L.GetComponent<WeaponTrail>().emit = false;
			
		}
		
		if(currentTrail_R)
		{
			currentTrail_R.GetComponent<WeaponTrail>().emit = false;
		}
		
	}
}
