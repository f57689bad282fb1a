/*
 * Drives an enemy toward an externally set position and up direction while it is in an air throw,
 * air hit stun, knocked down or fall state, removing itself as soon as it leaves those states or
 * if the enemy cannot be launched into the air.
 */
using UnityEngine;

public class Enemy_SnapToPosition_Modifier : Enemy_Modifier {
	public Vector3 position;
	public Vector3 upDirection;
	float interpolationStrength = 5;

	public void Set (float l)
	{
		modifierLength = l;
	}

	public override void DoInit (Enemy_CharacterController enemy)
	{
		autoKill = true;
		
		if (!enemy.canBeLaunchedIntoAir)
			enemy.RemoveModifier (this);
	}
	
	public override void DoLateUpdate (Enemy_CharacterController enemy)
	{
		if (enemy.currentState.type != EnemyState.StateType.AIRTHROW && enemy.currentState.type != EnemyState.StateType.AIRHIT_STUN && enemy.currentState.type != EnemyState.StateType.KNOCKED_DOWN
			&& enemy.currentState.type != EnemyState.StateType.FALL)
			enemy.RemoveModifier (this);
		else {
			float normalizedTime = (float)timeEllapsed / modifierLength;
			
			enemy.RigidBody.velocity = (position - transform.position) / modifierLength * interpolationStrength;
			// Rotation catch-up is scaled by the player's speed factor as well as frame time.
			enemy.RigidBody.MoveRotation (Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (
				enemy.currentState.moveDir, upDirection), Time.deltaTime * Level_Controller.player.speedFactor * interpolationStrength));
		}
	}
	
	public override void DoEnd (Enemy_CharacterController enemy)
	{
		
	}
}
