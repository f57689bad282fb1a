/*
 * Head collision box that, when hit, registers itself as the boss's headbox and sets hit.
 */
using UnityEngine;

public class Boss1_HeadBox : Enemy_CollisionBox {

	public bool hit;
	public int extraDamage = 5;
	public override void BoxHit ()
	{
		((Boss1_1_Enemy)part.GetComponent<EnemyPart>().enemy).headbox = this;
		hit = true;
	}
}
