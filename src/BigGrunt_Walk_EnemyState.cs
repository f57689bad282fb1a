/*
 * Walking state with a start delay and an aggression gate. It moves only while the game is in
 * control, the delay has passed or it is already moving, the combat director marks it aggressive
 * or the player is within agressionDistance, and it is farther than minimumMoveDistance. Otherwise
 * base movement runs and velocity is replaced by a vertical curve along the ground normal.
 * Targeting switches to the flocking vector while moving. Animation swaps between idle and walk
 * and resets the state timer on each swap.
 */
using UnityEngine;

public class BigGrunt_Walk_EnemyState : Enemy_AdvancedState 
{	
	public float minimumMoveDistance = 1.2f;
	
	protected bool isMoving = false;
	
	private float idleThreshold = 0.25f;
	private Vector3 oldMoveDir;
	
	public float iddleFactor = 1f;
	public float timeToStartWalk = 1.5f;
	
	private float pointInAnimation;
	
	public override void UpdateMovement()
	{
		if (activeState)
		{
			oldMoveDir = moveDir;
			// Once isMoving is set, the timeToStartWalk delay is no longer required to keep
			// walking. The distance conditions are still rechecked every frame.
			if (Game_Controller.isInControl && ((currentTimeInOperation > timeToStartWalk) || isMoving) && (Combat_Director.IsAggressive(enemy) || (transform.position - Level_Controller.targetPos.position).magnitude <= enemy.agressionDistance) && (transform.position - Level_Controller.targetPos.position).magnitude > minimumMoveDistance)
			{
				isMoving = true;
				base.UpdateMovement();
			}
			else
			{
				isMoving = false;
				base.UpdateMovement();
				// Overrides base velocity. The curve is sampled at the elapsed fraction of
				// |duration| and pushed along currentNormal.
				enemy.RigidBody.velocity = currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / Mathf.Abs(duration)) * movementSpeedVertical * enemy.speedFactor;
			}
		}
	}
	
	protected override void SetTarget()
	{
	    if (isMoving)
	    {
	    	// Target is cleared first. If pathfinding and selection leave it null, targetDir keeps
	    	// its previous value.
	    	target = null;
	        if (isTracking)
	        {
	            enemy.EvaluatePathfinding(Time.deltaTime);
	            enemy.SelectTarget();
	            
	            if (target)
	            {
	                targetDir = Vector3.Project(target.position - transform.position, currentNormal);

	                if (isMoving)
	                {								
						// isMoving is always true in this branch, so the flocking vector replaces
						// the projected direction.
						targetDir = enemy.GetFlockingTargetVector();
	                }
	            }
	        }
	    }
	    else
	    {
	        base.SetTarget();
	        enemy.SelectTarget();
	    }
	}
	
	public override void UpdateAnimation()
	{
		if (activeState)
		{
			pointInAnimation = enemy.model.GetComponent<Animation>()[animations[1].name].normalizedTime;
			
			// Idle when not moving, or when stalled with an unchanged direction. Resetting
			// currentTimeInOperation on a clip swap also restarts the timeToStartWalk delay.
			if(!isMoving || (enemy.RigidBody.velocity.magnitude == 0 && oldMoveDir == moveDir)){
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name)){
					enemy.model_animation[animations[0].name].speed = animationsSpeeds[0] * enemy.speedFactor * iddleFactor;
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1.0f / enemy.speedFactor));
					currentTimeInOperation = 0;
				}
			}else{
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name)){
					
					currentTimeInOperation = 0;
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1.0f / enemy.speedFactor));
					// Walk clip speed follows actual speed relative to movementSpeedHorizontal. At
					// a velocity of 2.5, a horizontal speed of 5, 1 loop, a 1 s clip and a
					// duration of 1, that gives 0.5 * speedFactor. It is only set when the clip
					// starts.
					enemy.model.GetComponent<Animation>()[animations[1].name].speed = ((enemy.RigidBody.velocity.magnitude / movementSpeedHorizontal) * animationLoops * animations[1].length)/duration * enemy.speedFactor;
				}
			}
		}
	}
	
	public override void PlaySteps()
	{
		animationToCheck = 1;
		base.PlaySteps();
	}
	
	public override float ValueState()
	{
		return standardValuation;
	}
}
