/*
 * Jump attack toward where the target stood when the state began, valued only inside the distance
 * band. SetAdvancedState fixes the direction and mean speed. UpdateMovement applies horizontal
 * speed only within the jumpTime window, given as fractions of duration, and adds the vertical
 * curve on top.
 */
using UnityEngine;

public class Boss1_JumpShockwave : Enemy_AdvancedAttack {

	public float distanceToAttack = 7.0f, minimumDistanceToAttack = 3.0f;
	
	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera() && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)<distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)>minimumDistanceToAttack){
			return Random.Range(0, standardValuation);
		}
		return 0;
	}

	public Vector2 jumpTime;

	Vector3 center;
	float meanSpeed;
	public override void SetAdvancedState ()
	{
		center = Level_Controller.targetPos.position;
		Vector3 targetDistance = center-transform.position;
		moveDir = targetDistance;
		moveDir.Normalize();

		// The jump stops 3 units short. For example, with the target 9 units away, a window of
		// 0.2–0.7 and duration 2, speed is (9−3)/(0.5·2) = 6 units/s.
		meanSpeed = (targetDistance.magnitude-3.0f)/((jumpTime.y - jumpTime.x) * duration);
	}

	public override void UpdateMovement ()
	{
		float time = currentTimeInOperation/duration;
		// Normalized time is remapped to progress through the window. With a window of 0.2–0.7,
		// time 0.45 maps to 0.5.
		time = (time - jumpTime.x)/(jumpTime.y-jumpTime.x);
		time = Mathf.Clamp01(time);
		
		Vector3 velocity = Vector3.zero;
		if(time > 0 && time < 1){
			velocity = moveDir * meanSpeed * enemy.speedFactor;
		}
		enemy.RigidBody.velocity = Vector3.zero;
		Vector3 vertical = currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation/Mathf.Abs(duration)) * movementSpeedVertical * enemy.speedFactor;

		enemy.RigidBody.velocity = velocity + vertical;
	}
}
