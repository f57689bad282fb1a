/*
 * A pooled explosive projectile with an optional marker. On enable it restores physics and the
 * collider and detaches the marker. Update places the marker once on the flight line where the
 * shot should strike, then grows or shrinks it along markerCurve. The first collision explodes
 * once, then freezes the shot and disables its collider. After time seconds it takes the marker
 * back as a child and returns to the pool, or is destroyed if it is not pooled.
 */
using UnityEngine;

public class Enemy_StraightShot : MonoBehaviour {
	
	public float time = 1.5f;
	float timer = 0;

	public float explosionSize = 2;
	public int dm = 1;
	public CombatSystem.Hit_Strength attack_Strength;
	public CombatSystem.Damage_Type attack_Type;
	public LayerMask explosionLayers;
	public Pool.ParticlePool explosionPool;

	private bool disposed = false;
	
	Rigidbody rigidBody;
	/// <summary>
	/// Caches the Rigidbody on first use, so Reset can use it before any other code has run.
	/// </summary>
	Rigidbody RigidBody{
		get{
			if(rigidBody == null){
				rigidBody = GetComponent<Rigidbody>();
			}
			return rigidBody;	
		}
	}

	public LayerMask collision;
	bool damageDone = false;
	
	void OnEnable ()
	{
		
		Reset ();
	}

	void Reset(){

		timer = 0;
		RigidBody.isKinematic = false;
		disposed = false;
		damageDone = false;
		GetComponent<Collider>().enabled = true;
		if(marker){
			// Detached so it stays fixed in the world while the shot flies.
			marker.transform.parent = null;
			marker.transform.localScale = Vector3.one * markerCurve.Evaluate(0);
			markerSet = false;
		}
	}

	public GameObject marker;
	bool markerSet = false;
	float markerTimer = 0;
	public AnimationCurve markerCurve;
	public float markerTime = 0.25f;

	void Update(){

		if (marker) {
			if(!markerSet){
				markerSet = true;
				Vector3 target = Level_Controller.targetPos.position;
				RaycastHit hit;
				// Casts along the velocity for the distance to the target; if something on the
				// collision layers is hit first, the aim point moves 2 units back from that hit
				// along the path.
				if(Physics.Raycast(transform.position, RigidBody.velocity.normalized, out hit,  Vector3.Distance(transform.position, target), collision)){
					target = hit.point - RigidBody.velocity.normalized*2;
				}
				// The marker sits on the flight line at the distance to the aim point (raised
				// 0.5), not at the aim point itself.
				marker.transform.position = transform.position + RigidBody.velocity.normalized*Vector3.Distance(transform.position, target + Vector3.up*0.5f);
				markerTimer = 0;
			}
			marker.transform.localScale = Vector3.one * markerCurve.Evaluate(markerTimer/markerTime);
			// A positive dot means the marker is still ahead, so it grows toward full size over
			// markerTime; once the shot passes it, it shrinks back toward 0.
			if(Vector3.Dot(RigidBody.velocity, marker.transform.position - transform.position) > 0){
				markerTimer += Time.deltaTime;
				if(markerTimer > markerTime)
					markerTimer = markerTime;
			}else{
				markerTimer -= Time.deltaTime; 
				if(markerTimer < 0)
					markerTimer = 0;
			}
		}

	}

	void FixedUpdate ()
	{
		
		timer += Time.deltaTime;
		if (timer > time) {
			
			Pool.PooledObject pooledObject = GetComponent<Pool.PooledObject>();
			
			if (pooledObject) {
				if (!disposed) {
					disposed = true;
					if (marker) {
						// Parented back to the shot so the marker goes back into the pool with it.
						marker.transform.parent = transform;
						marker.transform.localPosition = Vector3.zero;
					}
					pooledObject.Dispose();
				}
			} else {
				Destroy (gameObject);	
			}
		}
	}
	
	void OnCollisionEnter (Collision collision)
	{
		GetComponent<ParticleSystem>().Stop ();

		// damageDone limits the explosion to once per activation; the shot then stays frozen and
		// without a collider until its timer disposes it.
		if (!damageDone) {

			explosionPool.Play(transform.position, transform.rotation);
			damageDone = true;
			CombatSystem.DoEnemyExplosion (transform.position, explosionSize, dm, attack_Strength, attack_Type, explosionLayers, 0.25f, true);
			RigidBody.velocity = Vector3.zero;
			RigidBody.isKinematic = true;
			GetComponent<Collider>().enabled = false;

		} 
		
		
	}

	

}
