/*
 * A downward weapon attack that switches to groundState on landing, or when it stops moving after
 * a set part of its duration. Enemy contact deals damage only after a short delay.
 */
using UnityEngine;

public class AdvancedWeaponDownwardsAttack : AdvancedWeaponAttack
{
	float timeAttackCheck = 0.25f;
	bool inGround;
	public CharacterState groundState;
	public float groundTime = 0.35f;
	Vector3 previousPos = Vector3.zero;

	public override void SetAttack()
	{
		base.SetAttack();
		inGround = false;
	}

	public override void GroundCollision(Collision collision)
	{
		if(CheckGround())
		{
			// Both upDir and currentNormal are set to gravityVector before the state change.
			inGround = true;
			upDir = CharacterState.player.gravityVector;
			CharacterState.player.currentNormal = CharacterState.player.gravityVector;
			CharacterState.player.SetState(groundState);
		}
	}

	public override void GroundCollisionStay(Collision collision)
	{
		if(CheckGround()) 
		{
			inGround = true;
			upDir = CharacterState.player.gravityVector;
			CharacterState.player.currentNormal = CharacterState.player.gravityVector;
			CharacterState.player.SetState(groundState);
		}
		else
		{
			// Treats the attack as stuck if, past groundTime of the duration, it moved less than
			// 0.05 units since the previous contact callback.
			if(currentTimeInOperation > duration * groundTime &&
				Vector3.Distance(previousPos, transform.position) < .05f)
			{
				CharacterState.player.SetState(groundState);
			}

			previousPos = transform.position;
		}
	}

	public override void EnemyCollision(Collision collision)
    {
    	// timeAttackCheck is compared with elapsed time directly, not as a fraction: damage starts
    	// after 0.25 of currentTimeInOperation.
    	if(currentTimeInOperation > timeAttackCheck && attacks[0].CheckEnemyAtCollision(0))
        {
        	attacks[0].DoDamage(0);
        }
    }
}
