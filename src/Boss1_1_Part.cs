/*
 * Runs the boss's fire-rage and electric visual effects on top of its EnemyPart. SetFireRage,
 * called from outside, raises the enemy's speed factor and damage boost, switches the listed
 * attacks to plasma, enters rageState and turns on the rage particles. FixedUpdate counts the rage
 * time and UnsetRage reverses each of those changes. LateUpdate checks every frame whether the
 * current state is one of electricStates, ramps a 0..1 amount up or down, and tints the material
 * toward electricolor, showing firecolor while raging with no electric tint. The enemy's
 * speedFactor and damageBoost are shared, so every set needs its matching unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class Boss1_1_Part : EnemyPart {

	public List<EnemyState> section1moves, section2moves, section3moves, section1attacks, section2attacks, section3attacks;

	public float rageTime = 10.0f, rageSpeedFactor = 1.2f;
	public int rageDamageBoost = 2;
	float rageTimer;
	bool raging;
	public EnemyState rageState, electricState, electricHitStunState;

	public List<EnemyAttack> attacksToFireRage;
	public List<ParticleSystem> particlesToFireRage;
	public Color firecolor, electricolor;

	public EnemyState[] electricStates;
	public bool electrified;
	float electricamount;
	public AnimationCurve electricCurveSet, electricCurveUnset;

	
	/// <summary>
	/// Particles start playing with emission off, so rage only has to switch emission on.
	/// </summary>
	void OnEnable(){
		foreach(ParticleSystem p in particlesToFireRage){
			p.Play();
			p.enableEmission = false;
		}
	}	

	public void SetLights(float amm){
		enemy.SetMaterialSelfIllumination(amm);
	}

	public override void SetPart () {
		((Boss1_1_Enemy)enemy).headbox = GetComponentInChildren<Boss1_HeadBox>();
	}
	
	public void SetHeadLights(float amm){
		foreach(Renderer renderers in part_head.transform.parent.GetComponentsInChildren<Renderer>()){
			if(renderers.material.HasProperty("_SelfIllum")){
				renderers.material.SetFloat("_SelfIllum", amm);
			}
		}
	}

	void LateUpdate(){

		//Electric States
		electrified = false;
		// electrified is rebuilt from scratch each frame, so it is true only while the current
		// state is in the array.
		foreach(EnemyState es in electricStates){
			if(enemy.currentState == es)
				electrified = true;
		}
		float tx = 0.0f;
		if(electrified){
			// At speedFactor 1 the amount goes from 0 to 1 in one second; with a rage factor of
			// 1.2 it takes about 0.83 s.
			electricamount += Time.deltaTime * enemy.speedFactor;
			electricamount = Mathf.Clamp01(electricamount);
			tx = electricCurveSet.Evaluate(electricamount);
		}else{
			// ResetElectricity runs on every frame of the fade while the amount is still above
			// zero, not only once.
			if(electricamount>0)
				((Boss1_1_Enemy)enemy).ResetElectricity();
			electricamount -= Time.deltaTime * enemy.speedFactor;
			electricamount = Mathf.Clamp01(electricamount);
			// The unset curve is read at 1 minus the amount, so its input runs from 0 to 1 as the
			// charge fades.
			tx = electricCurveUnset.Evaluate(1.0f-electricamount);
		}

		//Raging States
		if(raging && tx==0)
			enemy.SetMaterialColor(firecolor);
		else
			enemy.SetMaterialColor(Color.Lerp(Color.white, electricolor, tx));

	}

	void FixedUpdate(){
		if(raging){
			rageTimer += Time.deltaTime * enemy.speedFactor;
			// Rage also ends as soon as health drops to zero or below.
			if(rageTimer > rageTime || enemy.currentHealth <= 0)
				UnsetRage();
		}
	}

	public void SetFireRage(){
		// Rage is refused while electrified; zero health still passes this check.
		if(enemy.currentHealth >= 0 && !electrified){
			rageTimer = 0.0f;
			raging = true;
			// The speed factor is multiplied here and divided by the same factor in UnsetRage.
			// Nothing checks raging, so a second call while raging stacks another factor and boost
			// and restarts the timer.
			enemy.speedFactor = enemy.speedFactor * rageSpeedFactor;
			enemy.SetState(rageState);
			enemy.damageBoost += rageDamageBoost;
			foreach(EnemyAttack ea in attacksToFireRage){
				ea.attack_Type = CombatSystem.Damage_Type.PLASMA;
			}
			foreach(ParticleSystem p in particlesToFireRage){
				p.Play();
			}
			// Each system is stopped and replayed before emission is enabled, so the effect starts
			// fresh.
			foreach(ParticleSystem p in particlesToFireRage){
				p.Stop();
				p.Play();
				p.enableEmission = true;
			}
		}
	}

	void UnsetRage(){
		raging = false;
		enemy.SetMaterialColor(Color.white);
		foreach(EnemyAttack ea in attacksToFireRage){
			ea.attack_Type = CombatSystem.Damage_Type.PHYSICAL;
		}
		foreach(ParticleSystem p in particlesToFireRage){
			p.Stop();
		}
		// For example, 1.0 became 1.2 on rage and returns to 1.0 here.
		enemy.speedFactor = enemy.speedFactor/rageSpeedFactor;
		enemy.damageBoost -= rageDamageBoost;
		((Boss1_1_Enemy)enemy).ResetFireRage();
		// Particles are left playing with emission off, the same state OnEnable sets up.
		foreach(ParticleSystem p in particlesToFireRage){
			p.Play();
			p.enableEmission = false;
		}
	}
	
	public void SetElectricStun(){
		enemy.SetState(electricState);
	}
	
	public void SetElectricHitStun(){
		enemy.SetState(electricHitStunState);
	}
}
