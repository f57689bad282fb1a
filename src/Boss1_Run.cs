/*
 * Chase state. It idles until timeToStartWalk passes, then moves while the game is in control, the
 * enemy is aggressive or within aggression distance, and the target is farther than
 * minimumMoveDistance. When those conditions fail after it has moved, it switches to nextState.
 * While moving, SetTarget uses pathfinding and flocking. UpdateAnimation picks the idle or run
 * clip and resets currentTimeInOperation when it switches clips.
 */
using UnityEngine;

public class Boss1_Run : Enemy_AdvancedState {

	bool isMoving;
	Vector3 oldMoveDir;

	public float minimumMoveDistance = 1.2f;
	float idleThreshold = 0.25f;
	public float iddleFactor = 1.0f;
	public float timeToStartWalk = 1.5f;
	float pointInAnimation;

	public override void SetAdvancedState ()
	{
		isMoving = false;
	}

	public override void UpdateMovement ()
	{
		if(activeState){
			oldMoveDir = moveDir;
			// isMoving acts as a latch: once set, the timeToStartWalk wait no longer applies.
			if(Game_Controller.isInControl && (isMoving || currentTimeInOperation>timeToStartWalk) && (Combat_Director.IsAggressive(enemy) || (base.transform.position - Level_Controller.targetPos.position).magnitude <= enemy.agressionDistance) && (base.transform.position - Level_Controller.targetPos.position).magnitude > minimumMoveDistance){
				
				isMoving = true;
				base.UpdateMovement();		
				
			}else{
				// The state is left only after it has moved; the idle period before the walk
				// starts stays here.
				if(isMoving)
					enemy.SetState(nextState);
				base.UpdateMovement();
				// The base velocity is overwritten, keeping only the vertical curve component.
				enemy.RigidBody.velocity = currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation/Mathf.Abs(duration)) * movementSpeedVertical * enemy.speedFactor;
			}
		}


	}

	

	protected override void SetTarget ()
	{
		if(isMoving){
			target = null;
			if(isTracking){
				enemy.EvaluatePathfinding(Time.deltaTime);
				enemy.SelectTarget();
				if(target){
					// Inside this branch isMoving is always true, so targetDir ends up as the
					// flocking vector.
					targetDir = Vector3.Project(target.position-transform.position,currentNormal);
					if(isMoving){
						targetDir = enemy.GetFlockingTargetVector();
					}
				}
			}
		}else{
			base.SetTarget ();
			enemy.SelectTarget();
		}
	}

	public override void UpdateAnimation ()
	{
		if(activeState){
			pointInAnimation = enemy.model.GetComponent<Animation>()[animations[1].name].normalizedTime;
		
			// The idle clip plays when not moving, or when velocity is zero and the direction is
			// unchanged since this frame's movement update.
			if(!isMoving || (enemy.RigidBody.velocity.magnitude == 0 && oldMoveDir == moveDir)){
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)){
					enemy.model_animation[animations[0].name].speed = animationsSpeeds[0]*enemy.speedFactor*iddleFactor;
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed*(1.0f/enemy.speedFactor));
					// Restarting the idle clip also restarts the clock that timeToStartWalk is
					// measured against.
					currentTimeInOperation = 0;
				}
			}else{
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)){
					currentTimeInOperation = 0;
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed*(1.0f/enemy.speedFactor));
					// Run speed follows the actual velocity. At velocity equal to
					// movementSpeedHorizontal, with 2 loops, a 1 s clip and duration 1, speed is 2
					// times speedFactor.
					enemy.model.GetComponent<Animation>()[animations[1].name].speed = enemy.RigidBody.velocity.magnitude/movementSpeedHorizontal*animationLoops*animations[1].length/duration*enemy.speedFactor;
				}
			}
		}
	}

	public override void PlaySteps (){
		animationToCheck = 1;
		base.PlaySteps ();
	}

	public override float ValueState ()
	{
		return standardValuation;
	}
}
