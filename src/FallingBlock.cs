/*
 * Makes a block shake and then drop once the player or another falling block lands on it, so
 * blocks can set each other off in a chain.
 */
using UnityEngine;

public class FallingBlock : MonoBehaviour {

	public GameObject visuals;
	public float timeToFall = 2f;
	public float vibration;
	public ParticleSystem fallParticles;
	public float fallForce = 9.8f;

	private bool falling = false;
	private float timer = 0;
	private Rigidbody rigidBody;
	private Rigidbody RigidBody {
		get {
			if (rigidBody == null) {
				rigidBody = GetComponent<Rigidbody> ();
			}
			return rigidBody;
		}
	}
	void FixedUpdate () {
		if (falling) {
			// Inside FixedUpdate, Time.deltaTime yields the fixed step, so timer counts physics
			// time since the block was triggered.
			timer += Time.deltaTime;
			if (timer < timeToFall) {
				visuals.transform.localPosition = Random.insideUnitSphere * vibration;
			} else {
				visuals.transform.localPosition = Vector3.zero;
			}
			// The first step past timeToFall only releases the kinematic body; each later step
			// adds an extra downward force of fallForce per unit mass.
			if (timer > timeToFall && RigidBody.isKinematic) {
				RigidBody.isKinematic = false;			
			} else if (timer > timeToFall) {
				RigidBody.AddForce (new Vector3 (0f, - fallForce * RigidBody.mass, 0f));
			}
		}
	}

	void OnCollisionEnter (Collision coll) {	
		// Only contacts with negative relative vertical velocity trigger the fall, and only once.
		if (coll.relativeVelocity.y < 0 && !falling) {
			if (coll.gameObject == Level_Controller.player.gameObject ||
				coll.gameObject.GetComponent<FallingBlock> () != null) {
				falling = true;
				if (fallParticles != null) {
					fallParticles.Play ();
				}
			}
		}
	}
}
