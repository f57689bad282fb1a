/*
 * A weapon-driven attack state that is gated by the weapon's special flags and applies the
 * weapon's damage and speed modifiers while it runs. CheckSet caches the weapon component that
 * SetAttack later reads, so it must run first. EndAttack removes exactly the amounts SetAttack
 * added.
 */
using UnityEngine;

public class AdvancedWeaponAttack : CharacterAttackState
{
	private float sp;
	private int dm;
	public bool changeType;
	private CombatSystem.Damage_Type type;
	public bool needsSpecial1;
	public bool needsSpecial2;
	public bool needsSpecial3;
	private AdvancedCollectibleWeapon weapon;
	public CharacterState nextState;

	public override bool CheckSet()
	{
		if(weapon == null)
		{
			weapon = GetComponent<AdvancedCollectibleWeapon>(); 
		}

		// The attack is refused if any required special is not activated.
		if((needsSpecial1 && !weapon.specialActivated1 )|| (needsSpecial2 && !weapon.specialActivated2) || (needsSpecial3 && !weapon.specialActivated3))
		{
			return false;
		}

		return base.CheckSet();
	}

	public override void SetAttack()
	{
		dm = weapon.GetDamageBoost();
		CharacterState.player.damageBoost += dm;
		sp = weapon.GetSpeedFactor();
		// sp is stored so EndAttack can divide it back out; speedFactor 1 with sp 1.5 becomes 1.5,
		// then 1 again.
		CharacterState.player.speedFactor *= sp;

		if(changeType)
		{
			type = weapon.GetDamageType();
			// Overwrites the damage type on every Player_Attack in attacks.
			foreach(Player_Attack att in attacks)
			{
				att.attack_Type = type;
			}
		}
	}

	public override void EndAttack()
	{
		CharacterState.player.damageBoost -= dm;
		CharacterState.player.speedFactor /= sp;
	}

	public override void SetEndState()
	{
		// With no nextState, the player falls or walks depending on goesIntoFall.
		if(nextState == null)
		{
			if(!goesIntoFall)
			{
				CharacterState.player.SetFall();
			}
			else
			{
				CharacterState.player.SetWalk();
			}
		}
		else
		{
			CharacterState.player.SetState(nextState);
		}
	}
}
