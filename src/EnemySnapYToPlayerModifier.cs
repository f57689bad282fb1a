/*
 * Pulls an enemy toward a point fixed at start while it stays in an air throw, air hit stun,
 * knocked down or fall state, turning it toward its state's move direction.
 */
using UnityEngine;

public class EnemySnapYToPlayerModifier : Enemy_Modifier
{
	public float height;
	Vector3 position;
	public Vector3 upDirection = Vector3.up;
	float interpolationStrength = 5;

	public void Set (float l)
	{
		modifierLength = l;
	}

	public override void DoInit (Enemy_CharacterController enemy)
	{
		autoKill = true;

		// Grounded, or height below 1: the target is height along upDirection; airborne with
		// height 1 or more: exactly one unit up.
		if (enemy.currentState.CheckGround () || height < 1)
				position = enemy.transform.position + upDirection * height;
		else
				position = enemy.transform.position + upDirection;

		if (!enemy.canBeLaunchedIntoAir || !enemy.interruptible){
			enemy.RemoveModifier (this);
		}
	}

	public override void DoLateUpdate (Enemy_CharacterController enemy)
	{
		if (enemy.currentState.type != EnemyState.StateType.AIRTHROW &&
		    enemy.currentState.type != EnemyState.StateType.AIRHIT_STUN &&
			enemy.currentState.type != EnemyState.StateType.KNOCKED_DOWN &&
		    enemy.currentState.type != EnemyState.StateType.FALL) {
			enemy.RemoveModifier (this);
		} else {
			float normalizedTime = (float)timeEllapsed / modifierLength;
			
			// Velocity scales with the gap between the target and this transform: 2 units,
			// modifierLength 1, strength 5 gives 10 units per second.
			enemy.RigidBody.velocity = (position - transform.position) / modifierLength * interpolationStrength;
			enemy.RigidBody.MoveRotation (Quaternion.Lerp (enemy.transform.rotation, Quaternion.LookRotation (
				enemy.currentState.moveDir, upDirection), Time.deltaTime * interpolationStrength));
		}
	}

	public override void DoEnd (Enemy_CharacterController enemy)
	{
	
	}
}
