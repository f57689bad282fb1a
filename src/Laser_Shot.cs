/*
 * Moves a laser projectile in a straight line and explodes it once. The explosion comes either on
 * first collision or when its duration runs out, and damageDone stops the shot after that. A
 * collision explosion damages every player collider and each enemy in range once. A timeout hands
 * the explosion to the combat system.
 */
using System.Collections.Generic;
using UnityEngine;

public class Laser_Shot : MonoBehaviour {

	public ParticleSystem trailParticles;
	public ParticleSystem explosionParticles;

	public CombatSystem.Hit_Strength attack_Strength;
	public CombatSystem.Damage_Type attack_Type;

	public LayerMask explosionLayers;

	public float horizontalSpeed;
	public Vector3 directionVector;
	public int dm = 1;
	public float duration;

	public float explosionSize = 2.0f;

	private bool damageDone;

	private float currentTime;

	private Rigidbody rigidBody;



	void Start () {
		currentTime = 0;
	}

	private Rigidbody RigidBody
	{
		get
		{
			// The Rigidbody is looked up on first use and cached.
			if(!rigidBody)	
			{
				rigidBody = GetComponent<Rigidbody>();
			}
			return rigidBody;
		}
	}

	void FixedUpdate(){
		currentTime += Time.deltaTime;
		if(!damageDone)
			RigidBody.velocity = directionVector * horizontalSpeed;
		else
			RigidBody.velocity = Vector3.zero;
		if(currentTime>duration && !damageDone){
			trailParticles.Stop();
			// The explosion effect is unparented so it stops following the shot.
			explosionParticles.transform.parent = null;
			explosionParticles.Simulate(0.0005f,true);
			explosionParticles.Play();
			
			damageDone = true;
			CombatSystem.DoExplosion(transform.position,explosionSize,dm,attack_Strength,attack_Type,explosionLayers,0.25f,true);
		}else if(damageDone){
			trailParticles.Stop();
		}
	}

	void OnCollisionEnter(Collision collision){
		if(!damageDone){
			trailParticles.Stop();
			explosionParticles.transform.parent = null;
			explosionParticles.Simulate(0.0005f,true);
			explosionParticles.Play();
			damageDone = true;
			Collider[] explosion =  Physics.OverlapSphere(transform.position,explosionSize,explosionLayers);

			Level_Controller.ShakeCam(0.25f,transform.position);
			// Several colliders can belong to one enemy. The set keeps each enemy to a single
			// damage call.
			HashSet<Enemy_CharacterController> enemiesHit = new HashSet<Enemy_CharacterController>();
			foreach(Collider c in explosion){
				Player_CharacterController p =  c.GetComponent<Player_CharacterController>();
				if(p){
					// Damage is placed at the midpoint between the blast centre and the hit
					// object.
					CombatSystem.DoPlayerDamage(p,dm,attack_Strength,attack_Type,(transform.position + c.gameObject.transform.position)/2f,true);
				}
				Enemy_CharacterController e = CombatSystem.GetEnemyController(c);
				if(e && enemiesHit.Add(e)){
					CombatSystem.DoEnemyDamageWithPause(e,dm,attack_Strength,attack_Type,c.gameObject.transform.position-transform.position,(transform.position + c.gameObject.transform.position)/2f,true);
				}
			}
		}
		
	}

}
