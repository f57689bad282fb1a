/*
 * A Movable_Element that starts a timed countdown once it is hit hard enough. It plays warning
 * particles, passes the hit on to child Movable_Elements and to dettachIfBroken, and blinks
 * between white and red. When the timer passes explodeTime, FixedUpdate calls Explode. Explode
 * detaches and plays the particles, applies area damage through CombatSystem.DoExplosion, and may
 * spawn a weighted-random collectible. It also sets destroy, so the next FixedUpdate removes the
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExplodingElement : Movable_Element {

	public float explodeTime;
	protected float explodingTimer;
	protected bool exploding;

	public ParticleSystem explodingBeforeParticles;
	public ParticleSystem explodingParticles;

	public int explosionDamage;
	public CombatSystem.Damage_Type explosionType;
	public CombatSystem.Hit_Strength explosionStrength;

	public float explosionRadious;

	public LayerMask explosionLayers;

	protected float numberBlinks = 10;

	public float shakeOnExplode = 0.5f;

	public override void Hit (Vector3 position,int damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type) {
		if((int)strength >= (int)strengthToMove){
			Level_Controller.ShakeCam(shake,this.transform.position);
			exploding = true;
			// Children are gathered into a list before any of them is hit, so the hit loop does
			// not enumerate the transform directly.
			List<Transform> list = new List<Transform>();
			foreach(Transform t in transform){
				list.Add(t);
			}

			this.explodingBeforeParticles.Play();


			foreach(Transform t in list){
				
				if(t.GetComponent<Movable_Element>()){
					t.gameObject.GetComponent<Collider>().enabled = true;
					t.GetComponent<Movable_Element>().Hit(position,damage,strength,type);
				}
			}
			if(dettachIfBroken){
				dettachIfBroken.GetComponent<Collider>().enabled = true;
				dettachIfBroken.Hit(position,damage,strength,type);
			}


		}

		// Hit particles spawn on every hit, even one too weak to start the countdown. Unless
		// fixedParticles is set, they appear halfway between the element and the hit point.
		if(particles){
			GameObject particleSys = GameObject.Instantiate(particles) as GameObject;
			particleSys.SetActive(true);
			if(!fixedParticles){
				particleSys.transform.position = this.transform.position + (position - this.transform.position)/2;
			}else{
				particleSys.transform.position = this.transform.position;
				particleSys.transform.rotation = this.transform.rotation;
			}
			ParticleSystem p = particleSys.GetComponent<ParticleSystem>();
			p.Simulate(0.0005f,true);
			p.Play();
		}
	}
	void FixedUpdate(){
		if(destroy){
			Destroy(gameObject);
		}
		if(exploding){
			explodingTimer += Time.deltaTime;
			// The inner sine eases from 1 to 0 over explodeTime. With numberBlinks at 10, the
			// outer sine runs through up to 10 cycles. Color.Lerp clamps its negative half to
			// white.
			float blink = Mathf.Sin(numberBlinks * 2 * Mathf.PI * Mathf.Sin(Mathf.PI/2 * (1-(explodingTimer/explodeTime))));
			GetComponent<Renderer>().material.color = Color.Lerp(Color.white,Color.red,blink);
			// Because Explode sets destroy, this check lets Explode run only once, and the next
			// FixedUpdate destroys the object.
			if(explodingTimer > explodeTime && !destroy){
				Explode();
			}
		}

	}

	protected virtual void Explode(){
		explodingBeforeParticles.Stop();
		explodingBeforeParticles.transform.parent = null;
		destroy = true;
		explodingParticles.Play();
		explodingParticles.transform.parent = null;

		CombatSystem.DoExplosion(this.transform.position,explosionRadious,explosionDamage,explosionStrength,explosionType,explosionLayers,shakeOnExplode,true
			);
		
		// The summed weights set the pick range. With no spawnables the sum is 0 and nothing
		// spawns.
		int probabilitySum = 0;
		foreach(SpawnableCollectible c in spawnables){
			probabilitySum += c.weight;
		}
		int sum = 0;
		// Weighted pick: with weights 3 and 1, values 0 to 3 are drawn; the inclusive lower bound
		// means a value equal to a running sum picks the next entry.
		int randomValue = (int)(UnityEngine.Random.value * probabilitySum);
		for(int i = 0; i < spawnables.Length;i++){
			sum += spawnables[i].weight;
			// A slot whose collectible is null still takes its share of the range but spawns
			// nothing.
			if(sum > randomValue && sum - spawnables[i].weight <= randomValue && spawnables[i].collectible){
				GameObject.Instantiate(spawnables[i].collectible,this.transform.position,this.transform.rotation);
			}
		}
	}

}
