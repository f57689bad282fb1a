/*
 * Ground-walking state that steers an enemy toward its goal while spacing out from same-named
 * neighbours, sliding along steep walls and holding still where no walkable ground lies ahead.
 * Each update it calls SetFall when ungrounded. Otherwise it refreshes the ground normal,
 * pathfinds, selects a target and turns moveDir toward the adjusted goal; after 0.25 s in the
 * state it raycasts to pick the final direction and Rigidbody velocity. UpdateAnimation chooses
 * idle or move clips from that speed.
 */
using UnityEngine;

public class NimbleBoy_Walk_EnemyState : EnemyState {

	public LayerMask groundLayers;
	bool onAir;
	
	public float speed = 5;
	public float rotationSpeed = 50f;
	/// <summary>
	/// Inside this radius of the level target the enemy is pushed outward and only moves while
	/// heading away from the target.
	/// </summary>
	float minimumMoveDistance = 3f;
	float idleThreshold = 0.1f;
	/// <summary>
	/// Static, so one value is shared by all instances; it is subtracted along transform.up while
	/// moving to keep the enemy pressed to the ground.
	/// </summary>
	private static float downwardsSpeed = 2f;
	
	public float maxFallLength = 5;
	public float wallDistance = 1.5f;
	float wallHeightToCheck = .15f;
	
	public static float groupDistance = 6;
	
	public override void InitializeBehaviour() {
		
		// enemy comes from the parent, so this state must sit on a direct child of the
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

		        // Cleared first; nothing reassigns it before 0.25 s in the state, so the enemy
		        // stands still during that time.
		        enemy.RigidBody.velocity = Vector3.zero;
		
		        upDir = enemy.gravityVector;
		
		        currentNormal = GetGroundNormal(enemy.transform.position - currentNormal, enemy.transform.position + currentNormal);

				enemy.EvaluatePathfinding(Time.deltaTime);
				
				//Select target
				enemy.SelectTarget();
				
				Vector3 vectorToGoal = enemy.GetFlockingTargetVector();
				
				vectorToGoal = GetNimbleBoyTargetVector(vectorToGoal);

				// Turn rate in radians per second: rotationSpeed 50 gives 50/360·2π ≈ 0.87, scaled
				// by speedFactor; a max magnitude delta of 0 keeps the length unchanged.
				moveDir = Vector3.RotateTowards(moveDir, vectorToGoal,
					(((rotationSpeed / 360f) * Mathf.PI * 2) * enemy.speedFactor) * Time.deltaTime, 0);

		        moveDir -= Vector3.Project(moveDir, currentNormal);

		        moveDir.Normalize();

				
				// Wall probes start wallHeightToCheck above the feet and go forward, then right
				// only if forward misses, then left only if both miss. The first hit decides: if
				// it is steeper than maxSlope, the wall-normal and ground-normal components are
				// removed, so the enemy slides along the wall.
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
				
				// Speed factor from alignment with the goal: 0° gives 1, 90° gives 0.5 and 180°
				// gives 0.
				float mul = Vector3.Angle(finalMoveDir, vectorToGoal) / 360f;
				
				if (mul > 0.5f) {
					mul = 1 - mul;
				}
				
				mul = (0.5f - mul )* 2; 

				testRay.direction = finalMoveDir;
								
				// A forward hit counts as ground only if walkable. Otherwise a ray cast down from
				// wallDistance ahead looks for floor within wallHeightToCheck + maxFallLength
				// (5.15 by default), so edges with longer drops stop the enemy.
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
								
				// While not aggressive, the enemy holds still once within agressionDistance of the
				// level target.
				if (!Combat_Director.IsAggressive(enemy) && (transform.position - Level_Controller.targetPos.position).magnitude <= enemy.agressionDistance) {
					
					enemy.RigidBody.velocity = Vector3.zero;

				}
				else {
				
				if (didHit) {
					
					if ((transform.position - Level_Controller.targetPos.position).magnitude > minimumMoveDistance || Vector3.Dot(transform.position - target.position, moveDir) > 0) {
						
						// For example, speed 5, speedFactor 1 and mul 0.5 give 2.5 along the path
						// plus 2 downward.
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
			
		// Below idleThreshold animations[0] plays, otherwise animations[1], so two clips are
		// needed. The IsPlaying check stops the crossfade from restarting every frame, and a
		// higher speedFactor shortens the blend.
		if (enemy.RigidBody.velocity.magnitude < idleThreshold) {
			if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)) {
				enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1f / enemy.speedFactor));
			}
		} else {
			if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)) {
				enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1f / enemy.speedFactor));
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
		
		return 1;
		
	}
	
	private Vector3 GetNimbleBoyTargetVector(Vector3 vector) {
	
		Vector3 realVector = vector;
	
		Vector3 groupVector = Vector3.zero;
				
		Collider[] all = Physics.OverlapSphere(transform.position, groupDistance, ~(LayerMask.NameToLayer("Enemies")));
								
		foreach(Collider col in all) {

		if (col.gameObject.GetComponent<Enemy_CharacterController>() &&
				col.gameObject.GetComponent<Enemy_CharacterController>().uniqueEnemyName == enemy.uniqueEnemyName) {

				Vector3 dirToCollider = col.transform.position - transform.position;
				
				// Same-named neighbours closer than groupDistance/3 (2 by default) add a unit
				// vector pointing away from them; farther ones add a unit vector pointing toward
				// them.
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
	
		// The push away from the target grows as the enemy closes in: at 1.5 of 3 units, amm is
		// 0.5 and the push has length 2.5.
		float amm = 1 - (enemy.transform.position - Level_Controller.targetPos.position).magnitude/minimumMoveDistance;
		
		Vector3 dirFromTarget = (enemy.transform.position - Level_Controller.targetPos.position);
		
		dirFromTarget.Normalize();
					
		realVector += dirFromTarget * amm * 5;
		
		}
		
		realVector = realVector - Vector3.Project(realVector, currentNormal);
	
		return realVector;
	
	}

	public override void PlaySteps(){
		
	animationToCheck = 1;
		
	base.PlaySteps();
		
	}
	
}
