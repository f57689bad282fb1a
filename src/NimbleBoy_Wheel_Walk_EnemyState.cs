/*
 * Wheeled variant of the ground walk, with the same steering, wall-sliding and ledge checks plus
 * wheel particles that run while the enemy moves. Each update it falls when ungrounded. Otherwise
 * it refreshes the ground normal, pathfinds and turns moveDir toward the spaced-out goal vector;
 * after 0.25 s it chooses a final direction and a Rigidbody velocity. UpdateAnimation drives clips
 * and particles from that velocity, and EndBehaviour stops the particles on leaving.
 */
using UnityEngine;

public class NimbleBoy_Wheel_Walk_EnemyState : EnemyState {

	public LayerMask groundLayers;
	bool onAir;
	
	public ParticleSystem wheelParticles;
	
	public float speed = 5;
	public float rotationSpeed = 50f;
	float minimumMoveDistance = 3f;
	float idleThreshold = 0.1f;
	public static float downwardsSpeed = 2f;
	
	public float maxFallLength = 5;
	public float wallDistance = 1.5f;
	float wallHeightToCheck = .15f;
	
	public static float groupDistance = 6;
	
	public override void EndBehaviour() {
		
		if (wheelParticles.isPlaying) {
			// UpdateAnimation only manages the particles while the state is active, so they are
			// stopped here on exit.
			wheelParticles.Stop();
		}
		
	}
	
	public override void InitializeBehaviour() {
		
		// enemy is read from the parent transform, so this state must be a direct child of the
		// Enemy_CharacterController.
		enemy = transform.parent.GetComponent<Enemy_CharacterController>();
		
	}
	
	public override void SetBehaviour() {
		
		upDir = enemy.gravityVector;
		target = Level_Controller.targetPos;
		moveDir = transform.forward;
		
		enemy.canMove = true;
		
	}
	
	public override void UpdateBehaviour() {
		
		if (activeState) {
			
			//align up vector to current gravity or surface
	        upDir = currentNormal;

	        upDir.Normalize();

	        if (!CheckGround()) {
							
				enemy.SetFall();

			} else {
				
				onAir = false;
				
				// Zeroed up front; before 0.25 s in the state no later step sets it, so the enemy
				// stays put.
				enemy.RigidBody.velocity = Vector3.zero;
		
		        upDir = enemy.gravityVector;
		
		        currentNormal = GetGroundNormal(enemy.transform.position - currentNormal, enemy.transform.position + currentNormal);

				enemy.EvaluatePathfinding(Time.deltaTime);
				
				//Select target
				enemy.SelectTarget();
				
				Vector3 vectorToGoal = enemy.GetFlockingTargetVector();
				
				vectorToGoal = GetNimbleBoyTargetVector(vectorToGoal);

				// Rotates at most (rotationSpeed/360)·2π·speedFactor radians per second, about
				// 0.87 rad/s at the defaults, without changing length.
				moveDir = Vector3.RotateTowards(moveDir, vectorToGoal,
					(((rotationSpeed / 360f) * Mathf.PI * 2) * enemy.speedFactor) * Time.deltaTime, 0);

		        moveDir -= Vector3.Project(moveDir, currentNormal);

		        moveDir.Normalize();

				
				// Probes run forward, then right if forward misses, then left if both miss. The
				// first ray to hit decides: for a surface steeper than maxSlope, its normal and
				// the ground normal are projected out of finalMoveDir, giving a slide along it.
				if (currentTimeInOperation > .25f) {

				RaycastHit hit = new RaycastHit();
										
				Ray testRay = new Ray();
				
				testRay.origin = enemy.transform.position + enemy.transform.up * wallHeightToCheck;  
				
				Vector3 finalMoveDir = moveDir;
				
				testRay.direction = moveDir;
						  
				if (Physics.Raycast(testRay, out hit, wallDistance, groundLayers)) {

					if (Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope) {

						finalMoveDir = finalMoveDir - Vector3.Project(finalMoveDir, hit.normal);

						finalMoveDir = finalMoveDir - Vector3.Project(finalMoveDir, currentNormal);

						finalMoveDir.Normalize();
					}
				}
				else {
				testRay.direction = enemy.transform.right;
										
				if (Physics.Raycast(testRay, out hit, wallDistance, groundLayers)) {

					if (Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope) {

						finalMoveDir = finalMoveDir - Vector3.Project(finalMoveDir, hit.normal);

						finalMoveDir = finalMoveDir - Vector3.Project(finalMoveDir, currentNormal);

						finalMoveDir.Normalize();
					}
				} 
				else {
				testRay.direction = - enemy.transform.right;
										
				if (Physics.Raycast(testRay, out hit, wallDistance, groundLayers)) {

						if (Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope) {

						finalMoveDir = finalMoveDir - Vector3.Project(finalMoveDir, hit.normal);

						finalMoveDir = finalMoveDir - Vector3.Project(finalMoveDir, currentNormal);

						finalMoveDir.Normalize();
					}

				}
				
				}
				
				}
				
				// Vector3.Angle is at most 180, so mul maps 0° to 1, 90° to 0.5 and 180° to 0.
				float mul = Vector3.Angle(finalMoveDir, vectorToGoal) / 360f;
				
				if (mul > 0.5f) {
					mul = 1 - mul;
				}
				
				mul = (0.5f - mul )* 2; 

				testRay.direction = finalMoveDir;
								
				// Walkable ground ahead means either a walkable forward hit, or a downward ray
				// from wallDistance ahead that finds floor within wallHeightToCheck +
				// maxFallLength. Steep hits are rejected below, so cliffs or walls leave didHit
				// false and velocity zero.
				bool didHit = Physics.Raycast(testRay, out hit, wallDistance, groundLayers);
				
				if (!didHit) {

				testRay.direction = -enemy.gravityVector;
						
				testRay.origin = enemy.transform.position + finalMoveDir * wallDistance + enemy.transform.up * wallHeightToCheck;

				didHit = Physics.Raycast(testRay, out hit, wallHeightToCheck + maxFallLength, groundLayers);
				
				}
												
				if (didHit) {
					
					if (Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope) {

						didHit = false;					
					}
				}
				
				if (!Combat_Director.IsAggressive(enemy) && (transform.position - Level_Controller.targetPos.position).magnitude <= enemy.agressionDistance) {
					
					enemy.RigidBody.velocity = Vector3.zero;

				}
				else {
				
				if (didHit) {
					
					// Near the target, within minimumMoveDistance, it only moves while moveDir
					// points away from the target.
					if ((transform.position - Level_Controller.targetPos.position).magnitude > minimumMoveDistance || Vector3.Dot(transform.position - target.position, moveDir) > 0) {
						
						enemy.RigidBody.velocity = finalMoveDir * speed * enemy.speedFactor * mul - transform.up * downwardsSpeed;
					}
					else {
						enemy.RigidBody.velocity = Vector3.zero;
					}
				}
				else {
					enemy.RigidBody.velocity = Vector3.zero;
				}
				
				}

				}

			}


		}

	}
	
	

	public override void UpdateAnimation() {

		if (activeState) {
			
		// Below idleThreshold the idle clip plays and the particles stop; otherwise the move clip
		// plays and the particles start. Crossfade time is crossFadeSpeed divided by speedFactor.
		if (enemy.RigidBody.velocity.magnitude < idleThreshold) {
			
			if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)) {
				enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1f / enemy.speedFactor));
			}
		
			
			if (wheelParticles.isPlaying) {
				wheelParticles.Stop();
			}
		
		} else {
			if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)) {
				enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1f / enemy.speedFactor));
			}
			
			if (!wheelParticles.isPlaying) {
				wheelParticles.Simulate(0.0005f, true);
				wheelParticles.Play();
			}
			
		}

		}


	}
	
	public override void GroundCollision(Collision collision){

		foreach (ContactPoint contact in collision.contacts){
			
		if (Vector3.Angle(contact.normal, enemy.gravityVector) <= maxSlope) {
		
		}
		
		}
		
	}

	public override void GroundCollisionStay(Collision collision){
		
		
		
	}

	public override void GroundCollisionExit(Collision collision){
		
		
	}
	
	public override float ValueState(){
		
		// Fixed at 1.5, higher than the 1 returned by NimbleBoy_Walk_EnemyState.
		return 1.5f;
		
	}
	
	private Vector3 GetNimbleBoyTargetVector(Vector3 vector) {
	
		Vector3 realVector = vector;
	
		Vector3 groupVector = Vector3.zero;
				
		Collider[] all = Physics.OverlapSphere(transform.position, groupDistance, ~(LayerMask.NameToLayer("Enemies")));
								
		foreach(Collider col in all) {

		if (col.gameObject.GetComponent<Enemy_CharacterController>() &&
				col.gameObject.GetComponent<Enemy_CharacterController>().uniqueEnemyName == enemy.uniqueEnemyName) {

				Vector3 dirToCollider = col.transform.position - transform.position;
				
				// Neighbours sharing uniqueEnemyName within a third of groupDistance are steered
				// away from and farther ones toward, each as a unit vector.
				if (dirToCollider.magnitude < groupDistance / 3) {
					dirToCollider = - dirToCollider;
				}
				
				dirToCollider.Normalize();
				
				groupVector += dirToCollider;

		}
		
		}
		
		if (groupVector != Vector3.zero) {
		
			realVector.Normalize();
				
			groupVector.Normalize();
				
		    realVector = realVector + groupVector * 0.8f;
			
		}
	
		if ((enemy.transform.position - Level_Controller.targetPos.position).magnitude < minimumMoveDistance) {		
	
		// Within minimumMoveDistance a push away from the target of length 5·amm is added; at 1 of
		// 3 units amm ≈ 0.67, giving about 3.3.
		float amm = 1 - (enemy.transform.position - Level_Controller.targetPos.position).magnitude/minimumMoveDistance;
		
		Vector3 dirFromTarget = (enemy.transform.position - Level_Controller.targetPos.position);
		
		dirFromTarget.Normalize();
					
		realVector += dirFromTarget * amm * 5;
		
		}
		
		realVector = realVector - Vector3.Project(realVector, currentNormal);
	
		return realVector;
	
	}

	
}
