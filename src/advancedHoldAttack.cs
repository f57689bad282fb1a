/*
 * An attack that lasts only while its button is held and can be steered by the stick. After the
 * inherited movement update, releasing the button that matches the state's soft or hard attack
 * type jumps the operation clock to its full duration.
 */
using UnityEngine;

public class AdvancedHoldAttack : AdvancedWeaponAttack
{
	public bool controls;
	
	public override void UpdateMovement()
	{
		base.UpdateMovement();		

		// && binds tighter than ||, so this reads as (soft state and soft button released) or
		// (hard state and hard button released).
		if((stateType == CharacterState.StateType.SOFT_ATTACK_AIR_END || stateType == CharacterState.StateType.SOFT_ATTACK_AIR_MIDDLE
			|| stateType == CharacterState.StateType.SOFT_ATTACK_AIR_START || stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_END 
			|| stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_MIDDLE || stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_START) 
				&& !GameInput.IsPressed(InputButton.AttackSoft)
				||
				(stateType == CharacterState.StateType.HARD_ATTACK_AIR_END || stateType == CharacterState.StateType.HARD_ATTACK_AIR_MIDDLE
				|| stateType == CharacterState.StateType.HARD_ATTACK_AIR_START || stateType == CharacterState.StateType.HARD_ATTACK_GROUND_END 
				|| stateType == CharacterState.StateType.HARD_ATTACK_GROUND_MIDDLE || stateType == CharacterState.StateType.HARD_ATTACK_GROUND_START) 
				&& !GameInput.IsPressed(InputButton.AttackHard))
		{
			currentTimeInOperation = duration;
		}

		// When controls is on, stick input beyond the dead zone replaces moveDir each update;
		// otherwise the direction is kept.
		if(controls)
		{
			Vector3 inputDirection = GameInput.GetAxisInput(CharacterState.player.currentNormal);

			if(inputDirection.magnitude > GameInput.comboDeadZone)
			{
				moveDir = inputDirection;
				moveDir.Normalize();
			}
		}
	}
}
