/*
 * Armor piece that breaks off the boss and fades away. ArmorBreak unparents it, enables its
 * collider, adds a rigidbody blown outward from the enemy's mid-height, swaps its materials to
 * copies using dissapearShader and moves it to a detached layer. FixedUpdate then fades the alpha
 * over dissapearTime and destroys the object.
 */
using UnityEngine;


public class Boss1_Breakable : MonoBehaviour {

	public bool broken;
	public float explosionStrength = 2.5f, dissapearTime = 2.0f;
	protected bool dissapear;
	float dissapearTimer;
	public Shader dissapearShader;
	Rigidbody rigidBody;
	/// <summary>
	/// The Rigidbody is cached lazily, so the first read after ArmorBreak picks up the one it adds.
	/// </summary>
	Rigidbody RigidBody{
		get{
			if(rigidBody == null)
				rigidBody = GetComponent<Rigidbody>();
			return rigidBody;
		}
	}

	public virtual void ArmorBreak(Enemy_CharacterController enemy){

		broken = true;
		dissapear = true;
		transform.parent = null;
		gameObject.GetComponent<Collider>().enabled = true;
		gameObject.AddComponent<Rigidbody>();
		RigidBody.isKinematic = false;
		RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
		RigidBody.WakeUp();
		// The explosion centre sits half the capsule height above the enemy's origin, with a
		// radius of five capsule heights and an upward modifier of 4.
		RigidBody.AddExplosionForce(explosionStrength, enemy.transform.position + (enemy.transform.up*enemy.CapCollider.height/2.0f), enemy.CapCollider.height*5.0f, 4.0f);

		if(GetComponent<Renderer>()){
			Color c = GetComponent<Renderer>().material.color;
			// Copying the material makes the shader swap affect only this piece; the color is
			// carried across.
			GetComponent<Renderer>().material = new Material(GetComponent<Renderer>().material);
			GetComponent<Renderer>().material.shader = dissapearShader;
			GetComponent<Renderer>().material.color = c;
		}
		// GetComponentsInChildren also returns this object's own renderer.
		foreach(Renderer renderer in GetComponentsInChildren<Renderer>()){
			if(renderer){
				Color c = renderer.material.color;
				renderer.material = new Material(renderer.material);
				renderer.material.shader = dissapearShader;
				renderer.material.color = c;
			}
		}
		gameObject.layer = LayerMask.NameToLayer("DettachedMovable_Elements");
	}

	void FixedUpdate(){
		if(dissapear){

			dissapearTimer += Time.deltaTime;

			// This is a sine ease-out of alpha. With dissapearTime 2, at timer 1 alpha is sin(π/4)
			// ≈ 0.71, and from timer 2 on it is 0.
			float ammount = Mathf.Sin((Mathf.PI/2)*(Mathf.Max(0, 1-(dissapearTimer/dissapearTime))));

			if(GetComponent<Renderer>()){
				GetComponent<Renderer>().material.color = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, ammount);
			}
			foreach(Renderer renderer in GetComponentsInChildren<Renderer>()){
				renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, ammount);
			}
			if(dissapearTimer > dissapearTime){
				Destroy(gameObject);
			}
		}
	}
}
