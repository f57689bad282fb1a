/*
 * Dashes the player opposite moveDir for the first half of the duration, then stops them, and
 * makes them fall if they are off the ground. On entry it adds an invisibility modifier copied
 * from invisivilityModifier, unless the player already has one of that type. With justInTime, a
 * hit during the first half triggers a hit pause and marks the evade; the second half then sets
 * the modifier's length to attackedInvisibilityLength.
 */
using UnityEngine;

public class Smoker_Evade_State : CharacterState
{
	public float evade_Speed = 30;
	
	public UpgradeFloat invisivilityLength = new UpgradeFloat(2, new float[3]{1f, 0.5f, 0.5f});
	public UpgradeFloat attackedInvisibilityLength = new UpgradeFloat(2, new float[3]{0.5f, 1f, 2.5f});
	
	public Invisibility_Modifier invisivilityModifier;
	
	public UpgradeBool justInTime;
	
	public Material transparentMaterial;
	
	public Invisibility_Modifier mod;
	
	private bool hitByAttack;
	
	public override void SetBehaviour ()
	{
		hitByAttack = false;
		moveDir.Normalize();
		// If the player already carries this modifier type, mod keeps whatever reference it held
		// before.
		if(!player.modifier_Types.Contains(invisivilityModifier.GetType()))
		{
			mod = (Invisibility_Modifier) player.gameObject.AddComponent(invisivilityModifier.GetType());
			mod.modifierLength = (float)invisivilityLength;
			mod.attackStates = invisivilityModifier.attackStates;
			mod.transparentMaterial = transparentMaterial;
			player.AddModifier(mod);
		}
	}

	
	public override void UpdateBehaviour ()
	{
		if(activeState)
		{
			var dir = -moveDir;
			if(currentTimeInOperation > (float)duration / 2)
			{
				if(hitByAttack)
				{
					// This is reassigned on every update of the second half for as long as the hit
					// flag stays set.
					mod.modifierLength = (float)attackedInvisibilityLength;
				}
				
				if(!CheckGround())
				{
					player.SetFall();
					player.RigidBody.velocity = Vector3.zero;
				}
				player.RigidBody.velocity = Vector3.zero;
			}
			else
			{
				player.RigidBody.velocity = dir*evade_Speed*player.speedFactor;
			}
		}
	}
	
	public override void GroundCollisionStay(Collision collision) 
	{	
		foreach(ContactPoint i in collision.contacts)
		{
			if(Vector3.Angle(i.normal, 
				player.gravityVector) <= maxSlope)
			{
					upDir = player.gravityVector;
					// Unlike the shooter states, currentNormal is set to gravityVector itself
					// rather than to a sampled ground normal.
					player.currentNormal = upDir;
			}
		}
	}
	
	public override void HitByAttack ()
	{
		if(currentTimeInOperation < (float)duration / 2 && (bool)justInTime)
		{
			// Uses the first object tagged Level_Controller to apply the hit pause.
			GameObject.FindGameObjectsWithTag("Level_Controller")[0].GetComponent<Level_Controller>().HitPause(CombatSystem.hit_Pause);
			hitByAttack = true;
		}
	}
}
