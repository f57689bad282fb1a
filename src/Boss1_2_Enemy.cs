/*
 * OnEnable stores the starting forward in a static field read by the attack states. ProcessAI then
 * picks the next state each tick by ValueState score. ReceiveDamage lowers health, then a
 * coroutine flashes a highlight colored by damage type and scaled by hit strength.
 */
using static CombatSystem;
using UnityEngine;
using System.Collections;

public class Boss1_2_Enemy : Enemy_CharacterController
{
	public static Vector3 forwardDir;
	/// <summary>
	/// Half-angle in degrees of the cone around forwardDir that attack states may aim into.
	/// </summary>
	public static float maxAngle = 35;
	private float originalWait;
	
	private void OnEnable ()
	{
		originalWait = timeBetweenAttacks;
		forwardDir = transform.forward;
		model.gameObject.SetActive(true);
		previousPos = transform.position;
		CapCollider = gameObject.GetComponent<CapsuleCollider>();
	}
	
	/// <summary>
	/// Empty override: knock-down requests do nothing here.
	/// </summary>
	public override void SetKnockDown ()
	{
		
	}
	
	protected override void ProcessAI (){
		// The attack delay is redrawn every tick between 0.25 and the value captured in OnEnable.
		timeBetweenAttacks = Random.Range (0.25f, originalWait);
		if (currentState.type == EnemyState.StateType.WALK&&!Level_Controller.player.untargetable)		
			attackTimer += Time.deltaTime*speedFactor;
		else
			attackTimer = 0;
		
		EnemyState tempState = currentState;
		// Scores start at 0 and comparisons are strict. Only positive scores win, the first of
		// equal scores is kept, and with no positive score the current state stays.
		float currMaxValue = 0;
		float currValue = currMaxValue;
		foreach (EnemyState state in moveStates)
		{
			currValue = state.ValueState();
			if (currValue>currMaxValue)
			{
				tempState = state;
				currMaxValue = currValue;
			}
		}
		
		float movementMax = currMaxValue;
		// Attack states compete only after enough walk time and while the combat director allows
		// aggression.
		if (attackTimer >= timeBetweenAttacks&& Combat_Director.IsAggressive(this))
		{
			foreach (EnemyState state in attackStates)
			{
				currValue = state.ValueState();
				if (currValue > currMaxValue)
				{
					tempState = state;
					currMaxValue = currValue;
				}
			}
		}
		
		// The timer restarts only when an attack outscored every movement state.
		if (currMaxValue > movementMax)
		{
			attackTimer = 0.0f;
		}
		
		if (tempState != currentState)
		{
			SetState(tempState);
		}
	}
	
	public override void ReceiveDamage (int amount, Damage_Type type, Hit_Strength strength)
	{
		currentHealth -= amount;
		float highlightAmount = 0.5f;
		switch (strength)
		{
		case Hit_Strength.SCRATCH:
			highlightAmount = highlightScratch;
			break;
			
		case Hit_Strength.SOFT:
			highlightAmount = highlightSoft;
			break;
			
		case Hit_Strength.MEDIUM:
			highlightAmount = highlightMedium;
			break;
			
		case Hit_Strength.HARD:
			highlightAmount = highlightHard;
			break;
			
		case Hit_Strength.UNBLOCKABLE:
			highlightAmount = highlightUnblockable;
			break;
			
		default:
			Debug.LogError ("Unknown damage strength value '" + strength + "'");
			break;
		}
		
		Color col = Color.white;
		
		switch (type)
		{
		case Damage_Type.PHYSICAL:
			col = highlightPhysical;
			break;
			
		case Damage_Type.PLASMA:
			col = highlightPlasma;
			break;
			
		case Damage_Type.ELECTRICITY:
			col = highlightElectric;
			break;
			
		case Damage_Type.DIRECT:
			// Direct damage still lowers health but returns before HitByAttack and the highlight.
			return;
			
		default:
			Debug.LogError ("Unknown damage type value '" + type + "'");
			break;
		}
		
		HitByAttack (amount, type, strength);
		StartCoroutine(DamageFrankHighlight(highlightAmount, highlightTime, col));
	}
	
	protected virtual void DamageFrankHighlight (int amount, Damage_Type type, Hit_Strength strength)
	{
		
	}
	
	private IEnumerator DamageFrankHighlight (float intensity, float duration, Color color)
	{
		float end = Time.time+duration;
		float halfDuration = duration*0.5f;
		float mid = Time.time + halfDuration;
		Color col = color;
		float halfPi = Mathf.PI*0.5f;
		
		while (Time.time<end)
		{
			// Alpha follows a cosine that is 0 at the start, peaks at intensity at the midpoint
			// and returns to 0; a 0.4 s flash peaks at 0.2 s.
			float value = Mathf.Cos((Time.time - mid)*halfPi/halfDuration);
			
			value*=intensity;
			
			col.a = value;
			
			SetMaterialHighlight(col);
			
			yield return null;
		}
		
		// Clears whatever highlight the last loop frame left.
		col.a = 0;
		
		SetMaterialHighlight(col);
	}
}
