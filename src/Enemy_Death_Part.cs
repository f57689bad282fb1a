/*
 * Detaches an enemy part into a standalone physics body when DoDeath is called. Parts marked to
 * disappear then fade their mesh materials to black and transparent over deadTime and are
 * destroyed. Start caches the collider that DoDeath relies on, so DoDeath must come after Start.
 */
using UnityEngine;



public class Enemy_Death_Part : MonoBehaviour {
	

	
	public bool dissapearsAfterDeath = false;
	[SerializeField] private float deadTime = 7;
	private bool deathActive = false;
	private float deadTimer = 0;

	public PhysicMaterial deadMaterial;
	public float deadMass = 10;

	private Color originalColor = Color.white;

	private Rigidbody body;
	
	void Start () {
		coll = GetComponent<Collider>();
		if(coll == null)
			Debug.Log("WARNING: No collider in enemy part set to dettach");
	}
	
	Collider coll;
	public bool explode = false;
	public float explosionForce = 2000;
	
	public void DoDeath(Vector3 pos) {
		// Makes the collider solid, reuses or adds a Rigidbody, and sets the dead mass, drag and
		// interpolation.
		coll.enabled = true;
		if(coll.isTrigger)
			coll.isTrigger = false;
		if(!GetComponent<Rigidbody>()) {
			body = gameObject.AddComponent<Rigidbody>();
		} else {
			body = GetComponent<Rigidbody>();
		}
		body.mass = deadMass;
		body.drag = 0.4f;
		body.angularDrag = 0.5f;
		body.interpolation = RigidbodyInterpolation.Interpolate;
		if(deadMaterial) {
			coll.material = deadMaterial;
		}
		
		deathActive = true;
		// Unparenting lets the part move on its own. The layer becomes CollidableScenery, or
		// DettachedMovable_Elements for parts that will fade.
		transform.parent = null;
		gameObject.layer = LayerMask.NameToLayer("CollidableScenery");
		if(dissapearsAfterDeath) {
			gameObject.layer = LayerMask.NameToLayer("DettachedMovable_Elements");
		}
		if(explode)
			body.AddExplosionForce(explosionForce, pos+Random.insideUnitSphere, 3);
	}
	
	
	void Update () {
		if (deathActive) {
			// Only fading parts advance the timer, so other parts keep amm at 0 and are not
			// destroyed here.
			if(dissapearsAfterDeath)
				deadTimer += Time.deltaTime;
			// amm is the fade progress: 3.5 s into a 7 s deadTime gives 0.5, a mid grey at half
			// alpha with _Decompose at 0.5.
			float amm = deadTimer/deadTime;
			foreach(Renderer rend in GetComponents<MeshRenderer>()) {
				Color col = Color.Lerp(originalColor, Color.black,amm);
				col.a = 1-amm;
				if(rend.material.HasProperty("_Decompose"))
					rend.material.SetFloat("_Decompose", 1-amm);
				if(rend.material.HasProperty("_TintColor"))
					rend.material.SetColor("_TintColor", col);
				rend.material.color = col;
			}
			// Child renderers get the same colour, _Decompose and _TintColor treatment.
			foreach(Renderer rend in GetComponentsInChildren<MeshRenderer>()) {
				Color col = Color.Lerp(originalColor, Color.black,amm);
				col.a = 1-amm;
				if(rend.material.HasProperty("_Decompose"))
					rend.material.SetFloat("_Decompose", 1-amm);
				if(rend.material.HasProperty("_TintColor"))
					rend.material.SetColor("_TintColor", col);
				rend.material.color = col;
			}
			
			// Destruction waits until amm passes 1, just after the part is fully faded.
			if(amm > 1)
				Destroy(gameObject);
		}
	}
}
