/*
 * Tracks damage dealt to an enemy's armour pieces. Pieces break in array order as damage crosses
 * equal thresholds, and each call adjusts the enemy's speed and knockdown through its
 * Enemy_Armored_Modifier.
 */
using UnityEngine;

public class Armor_Controller : EnemyPart {

	protected int damage = 0;
	public Armor_Blocker[] blockers;
	public int totalResistance = 30;
	public float pointOfKnockdown = 0.85f;
	private Enemy_Armored_Modifier mod;

	/// <summary>
	/// With totalResistance 30 and three blockers, each layer takes 10 points. Damage of 25 breaks
	/// two pieces and sets the speed factor to 0.5 + 0.5·2/3 ≈ 0.83. Knockdown holding ends only
	/// when all three are broken, since 3 × 0.85 = 2.55.
	/// </summary>
	public virtual void DoDamage(int strength, Armor_Blocker blocker)
	{

		damage += strength;
		int eliminatedLayers = damage / (totalResistance/blockers.Length);
		if(eliminatedLayers > blockers.Length)
		{
			eliminatedLayers = blockers.Length;
		}
		for(int i=0; i<eliminatedLayers; i++)
		{
			if(blockers[i] != null && !blockers[i].broken)
			{
				blockers[i].ArmorBreak(enemy);
			}
		}
        if(mod == null)
        {
		    mod = enemy.GetComponentInChildren<Enemy_Armored_Modifier>();
        }
		mod.changeSpeedFactor(enemy, (0.5f + 0.5f * ((float)eliminatedLayers/(float)blockers.Length)));
		if(eliminatedLayers >= blockers.Length * pointOfKnockdown)
		{
			mod.holdKnockDown = false;
		}
	}
}
