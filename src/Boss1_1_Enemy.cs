/*
 * Three-section boss controller. Each AI tick picks the move and attack lists for the current
 * section, runs the base AI, and toggles ground particles by horizontal movement since the last
 * tick. SetStates takes the section lists from a Boss1_1_Part and registers their clips. Hits
 * check health thresholds to break armor, advance the section, stun, shake the camera and raise
 * speed and damage. A flagged headbox adds extra damage, and plasma and electricity hits build
 * toward rage and stun effects. SetKnockDown is overridden to do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Boss1_1_Enemy : Enemy_CharacterController 
{
	public enum boss_section { SECTION_1, SECTION_2, SECTION_3 }
	public boss_section section;
	
	/// <summary>
	/// Filled only in SetStates when the part is a Boss1_1_Part; otherwise they stay null.
	/// </summary>
	List<EnemyState> section1moves;
	List<EnemyState> section2moves;
	List<EnemyState> section3moves;
	
	List<EnemyState> section1attacks;
	List<EnemyState> section2attacks;
	List<EnemyState> section3attacks;
	
	public List<Boss1_Breakable> section1Breakables;
	public List<Boss1_Breakable> section2Breakables;
	
	public ParticleSystem bossGroundParticles;
	
	
	public Projector shadowProjection;
	
	public Vector3 center = Vector3.zero;
	
	public float healthSection1Threshold = 0.5f;
	
	public float healthSection2Threshold = 0.3f;
	
	public float section1SpeedFactor = 1.5f;
	
	public float  section2SpeedFactor = 1.5f;
	
	public int section1DamageBoost = 2;
	
	public int section2DamageBoost = 2;
	
	private Boss1_1_Part bosspart;
	// Kept apart from previousPos, which the base class moves up to the current position before
	// ProcessAI.
	private Vector3 particlesPreviousPos;
	public Boss1_HeadBox headbox;
	
	
	public int fireHitsNeededForRage = 4;
	public int fireRageCounter = 0;
	public int electricHitsNeededForRage = 4;
	public int electricRageCounter = 0;
	
	public ParticleSystem electricparticles;
	public ParticleSystem fireparticles;
	
	public Shader dissapearShader;
	
	
	void OnEnable()
	{
		this.model.gameObject.SetActive(true);		
		// Both positions reset on enable so the first particle delta is not a jump.
		previousPos = transform.position;
		particlesPreviousPos = transform.position;
		
		CapCollider = (CapsuleCollider) gameObject.GetComponent<CapsuleCollider>();
		
		// A zero center is treated as unset and replaced by the spawn position.
		if (center == Vector3.zero)
		{
			center = transform.position;
		}
	}
	
	protected override void ProcessAI()
	{
		// The boss is marked aggressive on every tick.
		Combat_Director.SetAggressive(this);
		
		if (section == boss_section.SECTION_1)
		{
			moveStates = section1moves;
			attackStates = section1attacks;
		}
		else if (section == boss_section.SECTION_2)
		{
			moveStates = section2moves;
			attackStates = section2attacks;
		}
		else
		{
			moveStates = section3moves;
			attackStates = section3attacks;
		}
		
		// The head flag is cleared here and after each handled hit, so a flag from an earlier tick
		// is not counted.
		if(headbox){
			headbox.hit = false;
		}
		
		base.ProcessAI();
		
		// Horizontal movement since the previous update.
		Vector3 delta = transform.position - particlesPreviousPos;
		delta.y = 0;
		particlesPreviousPos = transform.position;
		
		// Ground particles run while the boss moves more than 0.1 units horizontally per tick.
		if (delta.magnitude > 0.1f)
		{
			if (!bossGroundParticles.isPlaying)
			{
				bossGroundParticles.Play();
			}
		}
		else
		{
			if (bossGroundParticles.isPlaying)
			{
				bossGroundParticles.Stop();
			}
		}
	}
	
	protected override void SetStates(EnemyPart part)
	{
		base.SetStates(part);
		
		if (part is Boss1_1_Part)
		{
			bosspart = (Boss1_1_Part)part;
			
			
			section1moves = bosspart.section1moves;
			section2moves = bosspart.section2moves;
			section3moves = bosspart.section3moves;
			
			section1attacks = bosspart.section1attacks;
			section2attacks = bosspart.section2attacks;
			section3attacks = bosspart.section3attacks;
							
			SetStateList(section1moves);
			SetStateList(section2moves);
			SetStateList(section3moves);
							
			SetStateList(section1attacks);
			SetStateList(section2attacks);
			SetStateList(section3attacks);
		}
	}
	
	private void SetStateList(IList<EnemyState> states)
	{
		// Each state starts disabled and initialized, with its clips added to the model under
		// their own names.
		for (int j = 0; j< states.Count; j++)
		{
			EnemyState state = states[j];
			state.enabled = false;
			
			state.InitializeBehaviour();
							
			for (int k = 0; k < state.animations.Length; k++)
			{
				model_animation.AddClip(state.animations[k], state.animations[k].name);  
			}
		}
	}
	
	protected override void HitByAttack(int amount, CombatSystem.Damage_Type type, CombatSystem.Hit_Strength strength)
	{
		// Both thresholds are tested in order in the same call. If health is already below 0.3
		// while in section 1, the boss jumps straight to section 3 and both multipliers apply.
		if (section == boss_section.SECTION_1 && (currentHealth / (float)maxHealth) < healthSection1Threshold)
		{
			foreach(Boss1_Breakable breakable in section1Breakables)
			{
				breakable.dissapearShader = dissapearShader;
				breakable.ArmorBreak(this);
			}
			
			section = boss_section.SECTION_2;
			
			
			SetHitStun();
			
			Level_Controller.ShakeCam(0.5f, transform.position, 1f);
			
			// Boosts compound: a speedFactor of 1 becomes 1.5, then 2.25, and damageBoost gains 2
			// at each step.
			speedFactor = speedFactor * section1SpeedFactor;
			damageBoost = damageBoost + section1DamageBoost;
		}
		
		if (section == boss_section.SECTION_2 && (currentHealth / (float)maxHealth) < healthSection2Threshold)
		{
			foreach(Boss1_Breakable breakable in section2Breakables)
			{
				breakable.dissapearShader = dissapearShader;
				breakable.ArmorBreak(this);
			}
			
			section = boss_section.SECTION_3;
			
			
			SetHitStun();
			
			Level_Controller.ShakeCam(0.5f, transform.position, 1f);
			
			speedFactor = speedFactor * section2SpeedFactor;
			damageBoost = damageBoost + section2DamageBoost;
		}
		
		// Extra head damage only applies to a positive hit while the headbox is flagged. An
		// electrified part takes the electric stun variant.
		if(headbox && amount > 0 && headbox.hit){
			
			ReceiveDamage(headbox.extraDamage,CombatSystem.Damage_Type.DIRECT,CombatSystem.Hit_Strength.SCRATCH);
			if(!bosspart.electrified){
				SetHitStun();
			}else{
				bosspart.SetElectricHitStun();
			}
		}
		
		if(headbox){
			headbox.hit = false;
		}
		
		if(type == CombatSystem.Damage_Type.PLASMA){
			fireRageCounter++;
			
			// With 4 needed, the fifth plasma hit triggers rage. Setting the counter to -100
			// blocks retriggering until ResetFireRage, and negative counts skip the emission
			// update. Below the trigger, emission is 5 * count / needed, so 2 hits give 2.5.
			if(fireRageCounter > fireHitsNeededForRage){
				bosspart.SetFireRage();
				fireRageCounter = -100;
			}else if(fireRageCounter > 0){
				fireparticles.emissionRate = 5 * (((float) fireRageCounter) / fireHitsNeededForRage);
			}
		}
		
		
		if(type == CombatSystem.Damage_Type.ELECTRICITY){
			electricRageCounter++;
			
			if(electricRageCounter > electricHitsNeededForRage){
				bosspart.SetElectricStun();
				electricRageCounter = -100;
			}else if(electricRageCounter > 0){
				// Same scheme for electricity at a scale of 100: 3 of 4 hits give 75.
				electricparticles.emissionRate = 100 * (((float) electricRageCounter) / electricHitsNeededForRage);
			}
		}
	}
	
	/// <summary>
	/// Restores the plasma count and effect so rage can build again.
	/// </summary>
	public void ResetFireRage(){
		fireRageCounter = 0;
		fireparticles.emissionRate = 0;
	}
	
	public void ResetElectricity(){
		electricRageCounter = 0;
		electricparticles.emissionRate = 0;
	}
	
	/// <summary>
	/// Empty override: this call does not knock the boss down.
	/// </summary>
	public override void SetKnockDown()
	{
		
	}
}
