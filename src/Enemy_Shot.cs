/*
 * Enemy shots get a virtual hit handler that does nothing unless overridden.
 */
using UnityEngine;

public class Enemy_Shot : MonoBehaviour 
{

	public virtual void HitByAttack(Vector3 position, float damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type)
	{

	}
}
