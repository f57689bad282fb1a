/*
 * Explodable worm segment that ignores hits unless the boss has exposed its weak points, and on
 * exploding breaks off each attached part from its own position.
 */
using UnityEngine;

public class BossWorm_Explodable : ExplodingElement
{
	public BossWorm_ExplodablePart[] partsToDettach;

	public override void Hit(Vector3 position, int damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type)
	{
		if (BossWorm_Enemy.canBeHit)
		{
			base.Hit(position, damage, strength, type);
		}
	}

	protected override void Explode()
	{
		base.Explode();
		foreach (BossWorm_ExplodablePart part in this.partsToDettach)
		{
			part.Break(base.transform.position);
		}
	}
}
