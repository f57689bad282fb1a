/*
 * Flies the enemy toward the level target along the flocking vector. Every few seconds it re-rolls
 * a hover height. After half a second in the state it turns moveDir toward the flattened target
 * vector and nudges it toward that height. It then sets the velocity, scaled by how closely the
 * enemy faces the target and by its distance to the target in the plane. The state is valued 1.1
 * when ground does not block the line to the target, and 0 otherwise.
 */
using UnityEngine;

public class FlyBoy_FlyToPlayer_EnemyState : EnemyState
{
	public float speed = 5.0f;
	private float rotationSpeed = 100.0f;
	private float minimumMoveDistance = 1.5f;
	private float minimumMoveDistanceStart = 3.0f;
	private float idleThreshold = 0.1f;
	
	private float targetHeight = 2.0f;
	public float targetHeightChange = 3.0f;
	public float targetHeightTime = 0.0f;
	public float targetHeightChangeMin = 2.0f;
	public float targetHeightChangeMax = 5.0f;
	public float targetHeightMin = 0.1f;
	public float targetHeightMax = 3.0f;
	private float heightCheckDistance = 10.0f;
	public static float downwardsSpeed = 0.6f;
	
	
	private float heightChangeSpeed = 8.0f;
	
	public override void AwakeBehaviour()
	{
	
	}
	
	public override void SetBehaviour()
	{
		upDir = enemy.gravityVector;
		currentNormal = upDir;
		moveDir = transform.forward;
		enemy.canMove = true;
	}
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{
		// The hover height is re-rolled every targetHeightChange seconds, and the interval itself
		// is re-rolled between targetHeightChangeMin and targetHeightChangeMax.
		targetHeightTime += Time.deltaTime * enemy.speedFactor;
		
		if (targetHeightTime > targetHeightChange)
		{
			targetHeightTime = 0;
			targetHeightChange = Random.Range(targetHeightChangeMin,targetHeightChangeMax);
			targetHeight = Random.Range(targetHeightMin,targetHeightMax);
		}
		
		upDir = enemy.gravityVector;
		upDir.Normalize();
		
		target = Level_Controller.targetPos;
		enemy.SelectTarget();
		Vector3 targetVector = enemy.GetFlockingTargetVector();
		
		targetVector = targetVector - Vector3.Project(targetVector,currentNormal);
		
		
		// During the first half second in the state, the heading and the velocity are left as they
		// are.
		if (currentTimeInOperation >= 0.5f)
		{
		moveDir = Vector3.RotateTowards(moveDir,targetVector , rotationSpeed / 360f * Mathf.PI * 2 * enemy.speedFactor * Time.deltaTime, 0.0f);
		
		
		moveDir = moveDir - Vector3.Project(moveDir, currentNormal);
		moveDir.Normalize();
		
		Vector3 heightMove = Vector3.Project(target.transform.position + enemy.gravityVector * targetHeight -  enemy.transform.position,enemy.gravityVector);
		heightMove.Normalize();
		
		
		moveDir = moveDir + heightMove *  heightChangeSpeed * Time.deltaTime;
		
		// The facing factor is 1 when the heading is aligned with the target and 0 at 180°.
		float angleFactor = (0.5f - Vector3.Angle(moveDir,targetVector) / 360f) * 2f;
		if (angleFactor < 0)
		{
			angleFactor = 0;
		}
		
		Vector3 localDist = enemy.transform.position - target.position - Vector3.Project(enemy.transform.position - target.position, target.up);
		
		// Distance ramp in the target's plane: beyond 3 units the enemy moves at full speed, below
		// 1.5 it stops, and in between the factor is linear, so 2.25 gives 0.5.
		float distanceFactor = 1f;
		if (localDist.magnitude > minimumMoveDistanceStart)
		{
			distanceFactor = 1f;
		}
		else if (localDist.magnitude < minimumMoveDistance)
		{
			distanceFactor = 0f;
		}
		else
		{
			distanceFactor = (localDist.magnitude - minimumMoveDistance) / (minimumMoveDistanceStart - minimumMoveDistance);
		}
			
		
		enemy.RigidBody.velocity = moveDir * speed * enemy.speedFactor * angleFactor * distanceFactor;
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
		// The line is tested to a point one local-up unit above the target.
		if (!Physics.Linecast(transform.position, Level_Controller.targetPos.position + transform.up,(int)EnemyState.groundLayerMask))
		{
			return 1.1f;
		}
	return 0;
		
	}
}
