/*
 * Turns a piece of scenery into loose physics debris that fades away. Break frees the element from
 * its parent and pushes it with an explosion force. It also gives the element its own copy of the
 * material using the fade shader and moves it to the detached-elements layer. FixedUpdate then
 * lowers the alpha and destroys the object. A collision with anything under a BossWorm_Enemy calls
 * Break.
 */
using UnityEngine;
using QuavoVio.Extensions;

public class EnemyBreakableElement : MonoBehaviour {
	public GameObject particles;
	public float explosionStrength = 500f;
	public float dissapearTime = 4f;

	public Shader dissapearShader;
	bool dissapear;
	float dissapearTimer;

	public void Break(Vector3 position){
		// The dissapear flag stops a second Break from spawning particles again, but the rest of
		// Break still runs.
		if(particles && !dissapear){
			GameObject go = (GameObject)Instantiate(particles,transform.position,transform.rotation);
			go.SetActive(true);
		}

		Rigidbody rb = this.GetComponent<Rigidbody>();
		if(rb.isKinematic){
			rb.isKinematic = false;
		}
			
		rb.WakeUp ();
		// The explosion centre is moved up to 2 units at random around the hit point. The radius
		// is twice the distance from the element to the hit point.
		rb.AddExplosionForce(explosionStrength,position + Random.insideUnitSphere * 2,(position - transform.position).magnitude * 2,1f);

		transform.parent = null;

		dissapear = true;
		// The colour is saved before the material is copied and the shader swapped, and then set
		// again on the copy. Copying keeps the change to this renderer.
		Color c = this.GetComponent<Renderer>().material.color;
		GetComponent<Renderer>().material = new Material(GetComponent<Renderer>().material);
		GetComponent<Renderer> ().material.shader = dissapearShader;
		GetComponent<Renderer> ().material.color = c;

		gameObject.layer = LayerMask.NameToLayer("DettachedMovable_Elements");

	}

	void FixedUpdate(){
		if(dissapear){
			
			dissapearTimer += Time.deltaTime;
			// Alpha is sin(pi/2 * (1 - t/T)). With T = 4 it is 1 at t = 0, about 0.71 at t = 2,
			// and 0 from t = 4 on.
			float alpha = Mathf.Sin(1.5707964f * Mathf.Max(0,1-(dissapearTimer/dissapearTime)));
			GetComponent<Renderer> ().material.color = new Color(GetComponent<Renderer> ().material.color.r,GetComponent<Renderer> ().material.color.g,GetComponent<Renderer> ().material.color.b,alpha);
			if(dissapearTimer > dissapearTime){
				Destroy(gameObject);
			}
		}
	}

	void OnCollisionEnter ( Collision coll ){
		if (coll.gameObject.GetComponentInAncestor<BossWorm_Enemy> ()) {
			Break(coll.contacts[0].point);
		}
	}
}
