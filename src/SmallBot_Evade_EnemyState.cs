/*
 * A sidestep dodge. It triggers when the player is in a flagged state, close on the ground plane,
 * and the cooldown has passed. It picks a random side perpendicular to the player, and SetTarget
 * keeps the move on that fixed direction instead of a target.
 */
using UnityEngine;

public class SmallBot_Evade_EnemyState : Enemy_AdvancedState { 
	
	[EnumFlags]
	[SerializeField]
	public CharacterState.StateType statesToEvade;
	
	public float distanceToTrigger = 1;
	float lastTime = 0; 
	public float timeBetweenEvades = 3; 
	
	Vector3 mD; 
	
	
	public override float ValueState() {
		Player_CharacterController player3 = Level_Controller.player;
		
		Vector3 dir = Level_Controller.player.transform.position - enemy.transform.position;
		// Drops the component along currentNormal, so height differences don't count toward
		// distanceToTrigger.
		dir -= Vector3.Project(dir,currentNormal);
		
		// The cooldown uses real time, so timeBetweenEvades 3 means three real seconds between
		// dodges.
		if(FlagsHelper.IsSet(statesToEvade,player3.currentState.stateType) && dir.magnitude < distanceToTrigger && (Time.realtimeSinceStartup-lastTime) > timeBetweenEvades) { 
			lastTime = Time.realtimeSinceStartup;
			// The cross product with the surface normal gives a direction sideways to the player.
			mD = Vector3.Cross(dir,enemy.currentState.currentNormal).normalized;
			// Chooses the left or right dodge with equal odds.
			if(Random.value < .5f) mD *= -1;
			moveDir = mD;
			return standardValuation;
		}
		else return -1;
	}

	protected override void SetTarget() {
		// No target means the bot keeps moving along the stored dodge direction.
		target = null;
		if(isTracking) {
			moveDir = mD;
			targetDir = mD;
		}
	}
	
}
