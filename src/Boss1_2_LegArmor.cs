/*
 * Blockers break in proportion to accumulated damage. Breaking the core calls BreakLeg, which
 * stuns the boss and drives head glow and lights along a curve for stunTime. After that the boss
 * switches to recoverState.
 */
using UnityEngine;
using static CombatSystem;

public class Boss1_2_LegArmor : Armor_Controller {

	public EnemyState[] unusableStates;
	public EnemyState stunState;
	private bool hasBroken;
	public float stunTime = 7;
	private bool hasRecovered;
	private float counter;
	public EnemyState recoverState;
	public AnimationCurve stunHeadLight;
	public Transform flashposition;
	
	public override void DoDamage (int strength, Armor_Blocker blocker)
	{
		damage+=strength;
		// Each blocker costs totalResistance/blockers.Length; with 100 resistance and 4 blockers,
		// 60 damage breaks the first two.
		int blockersToBreak = (int)(damage/((float)totalResistance/(float)blockers.Length));
		if(blockersToBreak>blockers.Length)
		{
			blockersToBreak = blockers.Length;
		}
		foreach(Armor_Blocker block in flashposition.GetComponentsInChildren<Armor_Blocker>())
		{
			block.Flash();	
		}
	for (int i = 0; i<blockersToBreak;i++)
		{
			
			if (blockers[i] != null&& !blockers[i].broken)
			{
				blockers[i].ArmorBreak(enemy);
			}
		}
	}
	
	public void BreakLeg()
	{
		enemy.SetState(stunState);
		hasBroken = true;
	}
	
	void LateUpdate ()
	{
		if (hasBroken&&!hasRecovered)
		{
			// counter/stunTime runs 0 to 1 over the stun, sampling the curve for head glow and
			// every child light.
			float intensity=stunHeadLight.Evaluate(counter/stunTime);
			
			foreach (Renderer r in enemy.position_head.GetComponentsInChildren<Renderer>())
			{
				if (r.material.HasProperty("_SelfIllum"))
				{
					r.material.SetFloat("_SelfIllum",intensity);
				}
			}
			
			foreach (Light l in enemy.GetComponentsInChildren<Light>())
			{
				l.intensity = intensity;
			}
		}
	}
	
	void FixedUpdate ()
	{
		if(hasBroken&&!hasRecovered)
		{
			counter+=Time.deltaTime;
			if (counter>stunTime)
			{
				// hasRecovered makes this switch happen once.
				hasRecovered = true;
				enemy.SetState(recoverState);
			}
			foreach (EnemyState e in unusableStates)
			{
				// The cast requires each unusable state to be a Boss1_2_AttackState, and nothing
				// here sets canBeUsed back.
				Boss1_2_AttackState a = (Boss1_2_AttackState) e;
				a.canBeUsed = false;
			}
		}
	}
}
