/*
 * A chainsaw charge attack. SetBehaviour stops normal movement and turns the saw on, and
 * EndBehaviour undoes both. While the enemy is grounded, it stands still for chargeTime. After
 * that it steers moveDir toward the target at a limited turn rate and slides along steep walls
 * found by short raycasts. Its speed is scaled by how closely the final heading points at the
 * target. ValueState offers this state only when the target's horizontal distance lies strictly
 * between distanceToAttack and maxDistanceToAttack. UpdateAnimation plays the wind-up clip during
 * the charge and the run clip afterwards.
 */
using UnityEngine;

public class BigGrunt_ChainSaw_Attack_EnemyState : EnemyState {


	public BigGrunt_ChainSaw_Collider saw;


	public LayerMask groundLayers;



	public float speed = 5f;
	/// <summary>
	/// Static, so every instance shares it; it is subtracted along transform.up each moving frame
	/// to keep the body pressed to the ground.
	/// </summary>
	static float downwardsSpeed = 2f;
	float previousFootTime;
	public float rotationSpeed = 50f;

	public float chargeTime = 1f;
	public float distanceToAttack = 8f;
	public float maxDistanceToAttack = 12f;
	public float maxFallLength = 5f;

	public float wallDistance = 1.5f;
	/// <summary>
	/// The wall rays start this far above the feet so that flat ground under the enemy does not
	/// count as a wall.
	/// </summary>
	float wallHeightToCheck = 0.15f;

	public float footTimeLeft = 0.25f;
	public float footTimeRight = 0.75f;

	public override void InitializeBehaviour ()
	{
		
		enemy = transform.parent.GetComponent<Enemy_CharacterController>();
		
	}

	public override void SetBehaviour ()
	{
	
		upDir = enemy.gravityVector;
		target = Level_Controller.targetPos;
		moveDir = transform.forward;

		enemy.canMove = false;

		saw.SawActive = true;
	}

	public override void EndBehaviour ()
	{
		enemy.canMove = true;
		saw.SawActive = false;	
	}

	public override void UpdateBehaviour ()
	{

		

		if (activeState) {
			
				
				// On the grounded branch, upDir is replaced again by gravityVector, so this value
				// lasts only when CheckGround fails.
				upDir = currentNormal;
				upDir.Normalize ();
				
				
				
				if (!CheckGround ()) {

					enemy.SetFall ();
				} else {
					
					enemy.RigidBody.velocity = Vector3.zero;
					
					
					upDir = enemy.gravityVector;
					
					// Samples the ground normal on a segment running from one normal length below
					// the position to one above it; the next frame uses the result for upDir and
					// for flattening.
					currentNormal = GetGroundNormal (enemy.transform.position - currentNormal, enemy.transform.position + currentNormal);

				enemy.EvaluatePathfinding (Time.deltaTime);

					enemy.SelectTarget (); 

					Vector3 targetDir = target.position - transform.position;
					
					if (currentTimeInOperation >= chargeTime ) {
						//rotation
						
						
						//rotate towards the player
						moveDir = Vector3.RotateTowards (moveDir, targetDir, (rotationSpeed / 360) * (3.1415926f * 2) * enemy.speedFactor * Time.deltaTime, 0);
						// The turn limit converts rotationSpeed from degrees per second to
						// radians, e.g. 50 gives about 0.87 rad/s at speedFactor 1. Removing the
						// part along currentNormal keeps the heading in the ground plane.
						moveDir -= Vector3.Project (moveDir, currentNormal);
						
						moveDir.Normalize ();
						
						RaycastHit hitWall;
						hitWall = default(RaycastHit);
						
						Ray r;
						r = default(Ray);
						// All three wall rays share this origin and reach at most wallDistance on
						// groundLayers.
						r.origin = enemy.transform.position + enemy.transform.up * wallHeightToCheck;
						
						Vector3 testDirection = moveDir;
						
						r.direction = moveDir;
						
						
						// The forward, right and left rays are tried in that order, and only the
						// first hit is used. If its normal is steeper than maxSlope against
						// gravity, the into-wall part of testDirection is removed, so the enemy
						// slides along the wall instead of pushing into it.
						if (Physics.Raycast (r, out hitWall, wallDistance, groundLayers)) {
							
							
							if (Vector3.Angle (hitWall.normal, enemy.gravityVector) > EnemyState.maxSlope) {
								testDirection -= Vector3.Project (testDirection, hitWall.normal);
								testDirection -= Vector3.Project (testDirection, currentNormal);
								testDirection.Normalize ();
							}
							
							
						} else {
							
							// Tried only when the forward ray is clear; the left ray below is
							// tried only when this one is clear too.
							r.direction = enemy.transform.right;
							if (Physics.Raycast (r, out hitWall, wallDistance, groundLayers)) {
								
								
								
								if (Vector3.Angle (hitWall.normal, enemy.gravityVector) > EnemyState.maxSlope) {
									
									
									testDirection -= Vector3.Project (testDirection, hitWall.normal);
									testDirection -= Vector3.Project (testDirection, currentNormal);
									testDirection.Normalize ();
								}
								
								
							} else {
								
								r.direction = -enemy.transform.right;
								if (Physics.Raycast (r, out hitWall, wallDistance, groundLayers)) {
									
									if (Vector3.Angle (hitWall.normal, enemy.gravityVector) > EnemyState.maxSlope) {
										
										
										testDirection -= Vector3.Project (testDirection, hitWall.normal);
										testDirection -= Vector3.Project (testDirection, currentNormal);
										testDirection.Normalize ();
									}
									
								}
							}
						}
						
						
						// Vector3.Angle returns 0–180°, so this is 0–0.5, and the next line maps
						// it to a speed factor of 1 down to 0. For example, 0° gives 1, 90° gives
						// 0.5 and 180° gives 0, so the enemy slows when deflected away from the
						// target.
						float angle = Vector3.Angle(testDirection,targetDir)/360;
						if(angle > 0.5f){
							angle = 1-angle;
						}
						angle = (0.5f -angle)*2;
						
						enemy.RigidBody.velocity = testDirection * speed * enemy.speedFactor * angle - transform.up*downwardsSpeed; 
					} else {
						// During the wind-up the body is held in place.
						enemy.RigidBody.velocity = Vector3.zero;
					}
				}
			

		}
	}

	public override void UpdateAnimation ()
	{	
		
		if (activeState) {
			if(currentTimeInOperation < chargeTime){
				if (!enemy.model.GetComponent<Animation>().IsPlaying (animations [0].name)) {
					// Stretches the wind-up clip to last exactly chargeTime, e.g. a 2 s clip with
					// chargeTime 1 and speedFactor 1 plays at speed 2.
					enemy.model_animation [animations [0].name].speed = enemy.model_animation [animations [0].name].length / chargeTime * enemy.speedFactor;
					enemy.model.GetComponent<Animation> ().CrossFade (animations [0].name,  crossFadeSpeed*(1/enemy.speedFactor));
				}
			}else{
				if (!enemy.model.GetComponent<Animation>().IsPlaying (animations [1].name)) {
					enemy.model.GetComponent<Animation> ().CrossFade (animations [1].name,  crossFadeSpeed*(1/enemy.speedFactor));

				}
			}

			Vector3 targetDir = enemy.position_head.forward;
			// Turns the head from its current forward toward the target by at most π/2 radians in
			// this step.
			targetDir = Vector3.RotateTowards(targetDir, target.position - enemy.position_head.position, (3.1415926f/2), 1f);
			enemy.position_head.rotation = Quaternion.LookRotation(targetDir, enemy.position_head.up);
		}
		
	}

	

	public override void GroundCollision (Collision collision)
	{
		foreach (ContactPoint contactPoint in collision.contacts) {

			if (Vector3.Angle (contactPoint.normal, enemy.gravityVector) <= maxSlope) {
			}	
		}
	}

	public override void GroundCollisionStay (Collision collision)
	{
	}

	public override void GroundCollisionExit (Collision collision)
	{
	}

	public override float ValueState ()
	{
		if (enemy && enemy.isInCamera ()) {

			// Removes the part along the parent's up axis, so a height difference does not count
			// toward the attack distance.
			Vector3 arrowShot = (Level_Controller.targetPos.position - transform.parent.position);
			arrowShot = arrowShot - Vector3.Project(arrowShot, transform.parent.up);
			// With the defaults 8 and 12, a target 10 units away scores between half and all of
			// standardValuation; exactly 8 or 12 scores 0.
			if(arrowShot.magnitude > distanceToAttack && arrowShot.magnitude < maxDistanceToAttack)
			return Random.Range (standardValuation / 2, standardValuation);
			
			else
				return 0f;


		}
		return 0;
	}

	public override void PlaySteps(){

		// Index 1 is the run clip played above; it is set before the base footstep handling runs.
		animationToCheck = 1;
		base.PlaySteps ();

	}
}
