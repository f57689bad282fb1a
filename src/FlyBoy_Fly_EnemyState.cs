/*
 * Flying movement that keeps a distance from the target. When the enemy's view is blocked,
 * pathfinding chooses where to go. Otherwise a distance factor makes the enemy approach, hold or
 * back away in the plane. After timeToStartMove it turns along the flocking vector and adds a
 * height correction that is stronger downward. The velocity is split into a planar part, scaled by
 * distance and facing, and a part along gravity that is not scaled. Each update also claims or
 * releases aggression with Combat_Director, based on the distance to the target.
 */
using UnityEngine;

public class FlyBoy_Fly_EnemyState : EnemyState
{
	public float speed = 5.0f;
	private float rotationSpeed = 100.0f;
	private float minimumMoveDistance = 5f;
	private float minimumMoveDistanceStart = 10.0f;
	private float idleThreshold = 0.1f;
	
	public float timeToStartMove = 0.25f;
	
	private float targetHeight = 2.0f;
	public float targetHeightChange = 3.0f;
	public float targetHeightTime = 0.0f;
	public float targetHeightChangeMin = 2.0f;
	public float targetHeightChangeMax = 5.0f;
	public float targetHeightMin = 0.1f;
	public float targetHeightMax = 3.0f;
	private float heightCheckDistance = 20.0f;
	public static float downwardsSpeed = 0.6f;
	
	
	private float heightChangeSpeed = 7.5f;
	
	public override void AwakeBehaviour()
	{
	
	}
	
	public override void SetBehaviour()
	{
		upDir = enemy.gravityVector;
		moveDir = transform.forward;
		enemy.canMove = true;
	}
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{
		targetHeightTime += Time.deltaTime * enemy.speedFactor;
		
		if (targetHeightTime > targetHeightChange)
		{
			targetHeightTime = 0;
			targetHeightChange = Random.Range(targetHeightChangeMin,targetHeightChangeMax);
			targetHeight = Random.Range(targetHeightMin,targetHeightMax);
		}
		
		upDir = enemy.gravityVector;
		upDir.Normalize();
		float fixedDistanceFactor = 1f;
		
		if (!enemy.IsUnobstructed())
		{
		// On this path fixedDistanceFactor stays 1, so the enemy moves at full planar speed.
		enemy.EvaluatePathfinding(Time.deltaTime);
		enemy.SelectTarget();
		}
		else
		{
		target = Level_Controller.targetPos;
			
		Vector3 localDist = enemy.transform.position - target.position - Vector3.Project(enemy.transform.position - target.position, target.up);
			
			// Beyond 10 units the factor is 1. From 5 to 10 it rises linearly, so 7.5 gives 0.5.
			// Below 5 it turns negative and the enemy backs away: 2.5 gives -0.25, down to -0.5 at
			// zero distance.
			if (localDist.magnitude > minimumMoveDistanceStart)
			{
				fixedDistanceFactor = 1f;
			}
			else if ((localDist.magnitude < minimumMoveDistanceStart) && (localDist.magnitude > minimumMoveDistance))
			{
				fixedDistanceFactor = (localDist.magnitude - minimumMoveDistance) / (minimumMoveDistanceStart - minimumMoveDistance);
			}
			else if (localDist.magnitude < minimumMoveDistance)
			{
				fixedDistanceFactor = - (((minimumMoveDistance - localDist.magnitude) / minimumMoveDistance)) / 2;
			}
		}
		
		// Factors smaller than 0.1 in size become 0: at 5.4 units the factor is 0.08, so the enemy
		// holds still.
		if (Mathf.Abs(fixedDistanceFactor) < 0.1f)
		{
			fixedDistanceFactor = 0f;
		}
		
		Vector3 targetVector = enemy.GetFlockingTargetVector();
		
		if (currentTimeInOperation >= timeToStartMove)
		{
		moveDir = Vector3.RotateTowards(moveDir,targetVector , rotationSpeed / 360f * Mathf.PI * 2 * enemy.speedFactor * Time.deltaTime, 0.0f);
		
		
		moveDir = moveDir - Vector3.Project(moveDir, currentNormal);
		moveDir.Normalize();

		Vector3 heightMove = Vector3.zero;
		if (target !=null)
		{
			heightMove = Vector3.Project(target.transform.position + enemy.gravityVector * targetHeight -  enemy.transform.position,enemy.gravityVector);
		}
		// Height offsets of 0.1 or less give no vertical push.
		if (heightMove.magnitude > 0.1f)
		{
			heightMove.Normalize();
		}
		else
		{
			heightMove = Vector3.zero;
		}
		

		//Change Faster Going Down
		if (Vector3.Dot(heightMove, enemy.gravityVector) < 0)
		{
			heightMove *= 1.25f;
		}
		
		
		moveDir = moveDir + heightMove *  heightChangeSpeed * Time.deltaTime;
		
		float angleFactor = (0.5f - Vector3.Angle(moveDir,targetVector) / 360f) * 2f;
		if (angleFactor < 0)
		{
			angleFactor = 0;
		}
		
		
		// Only the planar part is scaled by the distance and facing factors. The part along
		// gravity comes from the unscaled moveDir, so height correction goes on while the enemy
		// holds or backs away.
		Vector3 moveOnAxis = ( fixedDistanceFactor * moveDir) * speed * enemy.speedFactor * angleFactor;
		moveOnAxis = moveOnAxis - Vector3.Project(moveOnAxis, enemy.gravityVector);
		
		Vector3 moveDownAxis = Vector3.Project(moveDir * speed * enemy.speedFactor, enemy.gravityVector);
		
		enemy.RigidBody.velocity = moveOnAxis + moveDownAxis;

		}
		

	
		float distance = (Level_Controller.targetPos.position - transform.position).magnitude;
		// Aggression is claimed only within agressionDistance and only when Combat_Director allows
		// it; beyond that distance it is released on every update.
		if (distance <= enemy.agressionDistance)
		{
			if (Combat_Director.CanBeAggressive())
			{
				Combat_Director.SetAggressive(enemy);
			}
		}
		else
		{
			Combat_Director.SetNotAggressive(enemy);
		}
	}
	}
	
		public override void UpdateAnimation()
	{
		if (activeState)
		{
		if (enemy.RigidBody.velocity.magnitude < idleThreshold)
		{
			if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
			{
				enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed*(1f/enemy.speedFactor));
			}
		}
		else
		{
			if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
			{
				enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,crossFadeSpeed*(1f/enemy.speedFactor));
			}
		}
		}
	}
	
	
	public override void GroundCollision (Collision collision)
	{
	}
	
	public override void GroundCollisionStay (Collision collision)
	{
	}

	public override void GroundCollisionExit(Collision collision)
	{
	}
	
	
	public override float ValueState ()
	{
	return 1;
	}
}
