/*
 * A pooled bullet. On enable it plays muzzle particles and restarts its lifetime. It returns to
 * the pool after time seconds, or on its first collision after damaging a player and/or an enemy
 * and playing impact particles. The disposed flag ensures Dispose is called at most once per
 * activation.
 */
using UnityEngine;

public class BigGrunt_MachineGunShot : MonoBehaviour
{

	public float time = 1.5f;
	private float timer = 0;
	public int dm = 1;
	public CombatSystem.Hit_Strength attack_Strength;
	public CombatSystem.Damage_Type attack_Type;
	public Pool.ParticlePool fireParticles;
	public Pool.ParticlePool impactParticles;


	private bool disposed = false;

	void OnEnable ()
	{

		if(fireParticles){
			fireParticles.Play(transform.position, transform.rotation);
		}
		
		Reset ();
	}


	void Reset ()
	{
		timer = 0;
		disposed = false;
	}

	void FixedUpdate ()
	{
		
		// Time.deltaTime inside FixedUpdate is the fixed step, so the lifetime counts physics
		// time.
		timer += Time.deltaTime;
		if (!disposed && timer > time) {
			disposed = true;
			
			GetComponent<Pool.PooledObject>().Dispose();
		}
	}

	void OnCollisionEnter (Collision collision)
	{
		Collider coll = collision.collider;
		if (coll.gameObject.GetComponent<Player_CharacterController>()) {
			CombatSystem.DoPlayerDamage(coll.gameObject.GetComponent<Player_CharacterController>(), dm, attack_Strength, attack_Type, transform.position, true);
		}
		// Checked independently of the player branch, so one collider could take both kinds of
		// damage.
		Enemy_CharacterController hitEnemy = CombatSystem.GetEnemyController (coll);
		
		if (hitEnemy) {
			bool lastAttackResult = hitEnemy.IsAlive;
			// Enemies take dm/2 + 1 with integer division, e.g. dm 1 gives 1 and dm 4 gives 3.
			CombatSystem.DoEnemyDamageWithoutPause (hitEnemy, (dm / 2 + 1), attack_Strength, attack_Type, transform.forward, transform.position);
			if (lastAttackResult && !hitEnemy.IsAlive) {
				GameFlow.Unlocks.Unlock_System.IncrementUnlock ("ENEMIES_FRIENDLY_KILLED", true);
			}
		}
		
		if (impactParticles) {
			impactParticles.Play (transform.position);
		}
		
		Pool.PooledObject pooledObject = GetComponent<Pool.PooledObject>();
		
		if (pooledObject) {
			if (!disposed) {
				disposed = true;	
				pooledObject.Dispose();
			}
		} else {
			// An instance without a PooledObject is destroyed instead of recycled.
			Destroy (gameObject);	
		}

	}
}
