/*
 * Lets an attack follow a previous attack in a chain, and switches the controller's two blades on
 * during set fractions of the attack. SetAttack clears hasHit and AttackHit sets it, and the next
 * attack's CheckSet reads it through previousAttack.
 */
using UnityEngine;

public class CombatLeg_Attack : CharacterAttackState {

	public CombatLeg_Attack previousAttack;
	public CombatLeg_Controller controller;
	/// <summary>
	/// x and y are the start and end fractions of duration. With (0.2, 0.6) and a duration of 1.5,
	/// the blade is on strictly between 0.3 and 0.9.
	/// </summary>
	public Vector2 leftBladeActivation;
	public Vector2 rightBladeActivation;
	[HideInInspector]
	public bool hasHit;


	public override bool CheckSet(){
		if(previousAttack && controller){
			// Without the upgrade, the chain continues only if the previous attack landed a hit.
			if(controller.continueOnSoftFail || previousAttack.hasHit){
				return true;
			}
			return false;
		}
		return base.CheckSet ();
	}

	public override void SetAttack(){
		base.SetAttack ();
		hasHit = false;
	}

	public override void UpdateMovement(){
		base.UpdateMovement ();

		if(currentTimeInOperation > cancelPoint && controller.continueOnSoftFail){
			player.SetRun();
		}
	}

	public override int AttackHit(Enemy_CharacterController enemy){
		hasHit = true;
		return base.AttackHit(enemy);
	}

	public override void UpdateAnimation(){
		base.UpdateAnimation ();
	
		if(currentTimeInOperation > leftBladeActivation.x*duration & currentTimeInOperation < leftBladeActivation.y*duration){
			controller.SetLeftBladeOn();
		}
		else{
			controller.SetLeftBladeOff();
		}

		if(currentTimeInOperation > rightBladeActivation.x*duration & currentTimeInOperation < rightBladeActivation.y*duration){
			controller.SetRightBladeOn();
		}
		else{
			controller.SetRightBladeOff();
		}
	}
}
