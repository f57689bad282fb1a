/*
 * Runs the shield parry attack. The blockers are on for the whole attack, and the shield's
 * isParrying flag is true only within a window set as fractions of the duration.
 */
using UnityEngine;

public class AmericanShieldParryState : CharacterAttackState {

	public Vector2 parrythresholds;
	public LaunchableWeaponController launcher;

	public CharacterState nextState;

	public override bool CheckSet ()
	{
		return launcher.canLaunch && base.CheckSet();
	}

	public override void SetAttack () {

		ActivateBlockers();

	}

	public override void UpdateMovement(){
		base.UpdateMovement();
		// With thresholds (0.2, 0.5) and a duration of 1 s, the shield parries from 0.2 s to 0.5
		// s.
		if(currentTimeInOperation/duration >= parrythresholds.x && currentTimeInOperation/duration<=parrythresholds.y){
			GetComponent<AmericanShield>().isParrying = true;
		}else{
			GetComponent<AmericanShield>().isParrying = false;
		}
	}
	public override void EndAttack () {
		GetComponent<AmericanShield>().isParrying = false;
		DeActivateBlockers();
	}
	
	public override void SetEndState() {
		if(nextState!=null){
			CharacterState.player.SetState(nextState);
		}else{
			CharacterState.player.SetFall();
		}
	}
}
