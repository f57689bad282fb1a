/*
 * Scales a shield between half size and full size each physics step. It grows while the enemy's
 * current state is one of shieldStates and shrinks otherwise, at a rate scaled by speedFactor.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmallBot_ShieldController : EnemyPart {
	public Transform shield;

	public List<EnemyState> shieldStates;

	public float growTime = .1f;
	float growtimer;

	Vector3 originalScale = Vector3.zero;

	void FixedUpdate() {
		// The first step records the starting scale, using Vector3.zero as the "not yet set"
		// marker.
		if(originalScale == Vector3.zero)
			originalScale = shield.localScale;
		if(enemy) {
			if(shieldStates.Contains(enemy.currentState))
				growtimer+=Time.deltaTime*enemy.speedFactor;
			else growtimer-=Time.deltaTime*enemy.speedFactor;
			// The clamp keeps the timer within 0 to growTime, so the scale stays between 0.5 and 1
			// of originalScale.
			growtimer = Mathf.Clamp(growtimer,0,growTime);
			// With growTime 0.1, a timer of 0.05 gives 0.75 of originalScale.
			shield.localScale = originalScale*(0.5f+0.5f*growtimer/growTime);
		}
	}
}
