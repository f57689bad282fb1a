/*
 * Enemy modifier left by a parry. For slowLength seconds it cuts the enemy's speedFactor to 20%
 * and raises its three hit resistances by 2, then DoEnd reverses both.
 */
using UnityEngine;

public class Lid_Parry_Modifier : Enemy_Modifier
{
	private bool hasBeenInitialized;

	private float slowLength = 0.8f;

	private float slowFactor = 0.2f;

	private int resistanceChange = 2;

	public override void DoInit(Enemy_CharacterController enemy)
	{
		autoKill = true;
		modifierLength = slowLength;
		// The guard keeps repeated DoInit calls from stacking the slow and the resistance bonus.
		if (!hasBeenInitialized)
		{
			enemy.speedFactor *= slowFactor;
			enemy.physicalHitResistance += resistanceChange;
			enemy.plasmaHitResistance += resistanceChange;
			enemy.electricalHitResistance += resistanceChange;
			hasBeenInitialized = true;
		}
	}

	public override void DoUpdate(Enemy_CharacterController enemy)
	{
		owned_Particle.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
	}

	public override void DoEnd(Enemy_CharacterController enemy)
	{
		// Multiplying by 1/0.2 = 5 restores the speed; for example, 1 becomes 0.2 on init and 1
		// again here.
		enemy.speedFactor *= 1f / slowFactor;
		enemy.physicalHitResistance -= resistanceChange;
		enemy.plasmaHitResistance -= resistanceChange;
		enemy.electricalHitResistance -= resistanceChange;
	}
}
