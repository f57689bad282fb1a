/*
 * Walks a shielded enemy toward its target. When airborne it hands off to the fall logic. When
 * grounded it zeroes velocity, refreshes the ground normal, runs pathfinding and target selection,
 * and turns moveDir toward the flocking vector. After half a second it moves at a speed scaled by
 * how well moveDir lines up with that vector. Animation switches between idle and walk by actual
 * speed, and the head is turned toward the target each frame.
 */
using UnityEngine;

public class BigGrunt_Shield_Walk_EnemyState : EnemyState 
{
	public LayerMask groundLayers;
	public float speed = 5f;
	public float rotationSpeed = 50f;
	public float minimumMoveDistance = 1.2f;
	public static float downwardsSpeed = 2f;
	
	private bool FallSet = false;
	private float idleThreshold = 0.25f;
	private float angle = 0;
	
	public float maxFallSpeed = 5f;
	
	public override void InitializeBehaviour() {
		// enemy comes from the parent object here, at initialization, rather than on state entry.
		enemy = transform.parent.GetComponent<Enemy_CharacterController>();
	}
	
	public override void SetBehaviour()
	{
		upDir = enemy.gravityVector;
		target = Level_Controller.targetPos;
		moveDir = transform.forward;
		enemy.canMove = true;
	}
	
	public override void UpdateBehaviour()
	{
		
		
		if (activeState)
		{
			upDir = currentNormal;
			upDir.Normalize();
			
			if(!CheckGround()){
				enemy.SetFall();
				FallSet = true;
			}else{
				FallSet = false;
				enemy.RigidBody.velocity = Vector3.zero;
				upDir = enemy.gravityVector;
				// Ground normal sampled from one normal length below the body to one above it.
				currentNormal = GetGroundNormal(enemy.transform.position - currentNormal, enemy.transform.position + currentNormal);
				
				enemy.EvaluatePathfinding(Time.deltaTime);
				enemy.SelectTarget();
				
				Vector3 currentTargetDir = enemy.GetFlockingTargetVector();
				
				// 50 degrees per second converts to about 0.87 rad/s before speedFactor.
				moveDir = Vector3.RotateTowards(moveDir, currentTargetDir, ((rotationSpeed / 360) * Mathf.PI * 2)  * enemy.speedFactor * Time.deltaTime, 0);
			   
			   
				moveDir -= Vector3.Project(moveDir, currentNormal);
				moveDir.Normalize();
				// No movement during the first half second of the state; the body only turns.
				if(currentTimeInOperation >= 0.5f){
					// Alignment factor: the angle is folded to at most 180 degrees and mapped
					// linearly so that 0 degrees gives 1, 90 degrees gives (0.5 - 0.25) * 2 = 0.5,
					// and 180 degrees gives 0.
					angle = Vector3.Angle(moveDir, currentTargetDir) / 360;
					
					if(angle > 0.5f){
						angle = 1.0f - angle;
					}
					angle = (0.5f - angle) * 2;
					
					
					// Moves when farther than minimumMoveDistance from the level target, or when
					// moveDir points away from the target, so a close enemy can still back off.
					if((transform.position - Level_Controller.targetPos.position).magnitude > minimumMoveDistance || Vector3.Dot(transform.position - target.position, moveDir) > 0){
						
						// downwardsSpeed is static and shared by every instance. It presses the
						// body down along its own up axis.
						enemy.RigidBody.velocity = moveDir * speed * enemy.speedFactor * angle - transform.up * downwardsSpeed;
					}else{
						enemy.RigidBody.velocity = Vector3.zero;
					}
				}
			}
		}
	}
	
	public override void UpdateAnimation()
	{
		if (activeState)
		{
			
			// Below 0.25 units per second the idle clip plays; otherwise the walk clip plays.
			if(enemy.RigidBody.velocity.magnitude < idleThreshold){
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)){
					
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1.0f / enemy.speedFactor));
				}
			}else if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)){
				enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1.0f / enemy.speedFactor));
			}
			
			Vector3 rotation = enemy.position_head.forward;
			// The head is turned toward the target by up to 90 degrees per call and re-rolled
			// around its current up.
			rotation = Vector3.RotateTowards(rotation, target.position - enemy.position_head.position, Mathf.PI/2, 1);
			
			enemy.position_head.rotation = Quaternion.LookRotation(rotation, enemy.position_head.up);
		}
	}
	
	public override void  GroundCollision(Collision collision)
	{
		
		foreach (ContactPoint contact in collision.contacts)
		{
			if (Vector3.Angle(contact.normal , enemy.gravityVector) <= maxSlope)
			{
			
			}
		}
	}
	
	public override void  GroundCollisionStay(Collision collision)
	{
		
	}
	
	public override void GroundCollisionExit(Collision collision)
	{
		
	}
	
	public override float ValueState()
	{
		return 1.5f;
	}
	
	public override void PlaySteps()
	{
		// Step timing is checked against the walk clip, index 1.
		animationToCheck = 1;
		base.PlaySteps();
	}
}
