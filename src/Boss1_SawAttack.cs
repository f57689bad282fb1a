/*
 * The saw attack scores only while on screen and with the target 3 to 7 units away by default,
 * unscaled. It halves the ancestor rigidbody's mass while it runs.
 */
using UnityEngine;
using QuavoVio.Extensions;

public class Boss1_SawAttack : Enemy_AdvancedAttack {
	public float distanceToAttack = 7;
	public float minimumDistanceToAttack = 3;
	
	public override float ValueState ()
	{
		if (enemy&&enemy.isInCamera())
		{
			if(Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) < distanceToAttack)
			{
				if (Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) > minimumDistanceToAttack)
					return Random.Range(0,standardValuation);
			}
		}
		return 0;
	}
	
	public override void SetBehaviour ()
	{
		base.SetBehaviour ();
		Rigidbody b = this.GetComponentInAncestor<Rigidbody>();
		b.mass/=2;
	}
	
	public override void EndBehaviour ()
	{
		base.EndBehaviour ();
		Rigidbody b = this.GetComponentInAncestor<Rigidbody>();
		// Doubling undoes the halving, e.g. 200 to 100 and back, so the two calls must stay
		// paired.
		b.mass*=2;
	}
}
