/*
 * Each late update, this sets a knocked-down enemy's velocity along its gravity vector, scaled by
 * a curve over the modifier's length. It ends itself as soon as the enemy leaves the knocked-down
 * state.
 */
using UnityEngine;

public class Enemy_AirThrow_Modifier : Enemy_Modifier {

	//When 1, cancel out gravity.  When 0, let gravity affect like crazy
	private AnimationCurve curve;
	private float speed;
	
	public void Set(float l, AnimationCurve c, float s) {
		modifierLength = l;
		curve = c;
		speed = s;
	}
	
	public override void DoInit(Enemy_CharacterController enemy) {
		autoKill = true;
	}
	
	public override void DoLateUpdate(Enemy_CharacterController enemy) {
		if(enemy.currentState.type != EnemyState.StateType.KNOCKED_DOWN) {
			EndModifier(enemy);
		} else {
			float timePercentage = timeEllapsed / modifierLength;
			
			// With a curve value of 0.25 and speed -10, velocity is gravityVector times -7.5 times
			// speedFactor.
			enemy.RigidBody.velocity = enemy.gravityVector * (1 - curve.Evaluate(timePercentage)) * speed * enemy.speedFactor;
		}
	}
	
	public override void DoEnd(Enemy_CharacterController enemy) {}
}
