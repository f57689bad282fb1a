/*
 * The fall and landing state. While airborne it drifts along the flattened moveDir and speeds up
 * downward along gravityVector to at most fallSpeed. Each airborne step resets
 * currentTimeInOperation to 0. On landing, a vertical speed below fallRecoverySpeed ends the state
 * at once by pushing the timer past duration. A faster landing stuns the enemy, stops it and plays
 * ground-hit particles. ValueState always returns -1.
 */
using UnityEngine;

public class BigGrunt_Fall_EnemyState : EnemyState {

	public Enemy_Modifier knockDown_Air_Modifier;
	
	public float forwardSpeed = 5f;
	private float fallSpeed = 25f;
	private float fallAcceleration = 20f;
	
	private float fallRecoverySpeed = 2f;
	private float currentRecoveryTime = 0f;

	private bool isFalling = false;
	private float currentFall = 0;

	private bool stunned = false;	

	public ParticleSystem hitGroundParticles;

	public override void AwakeBehaviour ()
	{
		
	}
	
	public override void SetBehaviour ()
	{
		
		upDir = enemy.gravityVector;
		
		// Removes the part of moveDir along the previous normal so the drift is horizontal; after
		// that the normal becomes gravity.
		moveDir -= Vector3.Project (moveDir, currentNormal);
		moveDir.Normalize ();
		currentNormal = enemy.gravityVector;
		
		currentRecoveryTime = 0;
		
		currentFall = 0;
		
		isFalling = true;
		stunned = false;

		hitGroundParticles.transform.position = enemy.transform.position;
		
	}
	
	
	
	
	public override void UpdateBehaviour ()
	{
		if (activeState) {
			
			if (!CheckGround ()) {
				
								upDir = enemy.gravityVector;
				
				
				currentNormal = enemy.gravityVector;
				
				
				// Losing ground again after landing repeats the SetBehaviour reset, so a second
				// drop starts from zero fall speed.
				if(!isFalling){
					upDir = enemy.gravityVector;
					
					moveDir -= Vector3.Project (moveDir, currentNormal);
					moveDir.Normalize ();
					currentNormal = enemy.gravityVector;
					
					currentRecoveryTime = 0;
					
					currentFall = 0;
					
					isFalling = true;
					stunned = false;
				}else{
					// With fallAcceleration 20 and speedFactor 1, currentFall reaches 20 after 1 s
					// and hits the 25 cap after 1.25 s.
					currentFall += Time.deltaTime*enemy.speedFactor * fallAcceleration;
				}
				if(currentFall > fallSpeed){
					currentFall = fallSpeed;
				}

				enemy.RigidBody.velocity = moveDir * forwardSpeed * enemy.speedFactor - currentNormal*currentFall;
				
				// Resetting the timer each airborne step keeps the state from timing out in
				// mid-air.
				currentTimeInOperation = 0;
				
				
				
				
			} else {
				
				isFalling = false;
				// This reads the vertical part of the rigidbody's current velocity. Once stunned
				// is set, only a new fall can clear it, so later grounded frames stay stopped.
				if(Vector3.Project(enemy.RigidBody.velocity, currentNormal).magnitude < fallRecoverySpeed && !stunned){
					currentTimeInOperation = duration+1;
					enemy.RigidBody.velocity = moveDir * forwardSpeed * enemy.speedFactor - currentNormal*currentFall;
				}else{
					stunned = true;
					enemy.RigidBody.velocity = Vector3.zero;
					if(!hitGroundParticles.isPlaying){
						// Restarts the system with a tiny simulation step, then plays it from the
						// landing point set in SetBehaviour.
						hitGroundParticles.Simulate(0.0005f, true);
						hitGroundParticles.Play();
					}
				}
			}
		}
	}
	
	
	public override void UpdateAnimation ()
	{
		
		if (activeState) {
			
			if (isFalling) {
				if (!enemy.model.GetComponent<Animation>().IsPlaying (animations [0].name)) {
					enemy.model.GetComponent<Animation> ().CrossFade (animations [0].name, crossFadeSpeed*(1/enemy.speedFactor));
				}
				
			} else {
				
				// Stretches the landing clip so it fills duration at the current speedFactor.
				enemy.model_animation[animations[1].name].speed = enemy.model_animation[animations[1].name].length / duration * enemy.speedFactor;
				
				if (!enemy.model.GetComponent<Animation>().IsPlaying (animations [1].name)) {
					enemy.model.GetComponent<Animation> ().CrossFade (animations [1].name, 0.05f*(1/enemy.speedFactor));
				}
				
				
			}
		}
		
	}
	
	public override void GroundCollision (Collision collision)
	{


		hitGroundParticles.Stop();
	}
	
	
	
	public override void GroundCollisionExit (Collision collision)
	{
	}
	
	public override float ValueState ()
	{
		return -1f;
	}

}
