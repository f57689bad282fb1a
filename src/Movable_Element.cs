/*
 * Reacts to hits on a physics prop. A hit at or above strengthToMove shakes the camera, frees the
 * Rigidbody and pushes it with an explosion force, then passes the same hit on to child movables
 * and to a linked element. Such a hit can also start a fade-out, or mark the object for
 * destruction with a weighted collectible drop. Particles spawn on every hit, whatever its
 * strength. Hit only sets the destroy and dissapear flags, and FixedUpdate acts on them in the
 * next physics step.
 */
using UnityEngine;

using System.Collections.Generic;

using static CombatSystem;

[RequireComponent(typeof(Rigidbody))]
public class Movable_Element : MonoBehaviour
{
	//Hit to move
	public Hit_Strength strengthToMove;
	public GameObject particles;
	public bool fixedParticles;
	
	public bool destrutible = false;
	
	//Shake of the world's camera
	public float shake = 0;
	public bool dissapears;
	public Shader dissapearShader;

	protected bool destroy;
	protected bool dissapear;
	float dissapearTimer;
	public float dissapearTime = 2;

	public Movable_Element dettachIfBroken;

    public float strengthModifier = 10;
	
	Rigidbody rigidBody;

	protected Rigidbody RigidBody
	{
		get
		{
			if (rigidBody == null) {
				rigidBody = GetComponent<Rigidbody> ();
			}
			return rigidBody;
		}
	}
    [System.Serializable]
    public class SpawnableCollectible
    {
        public MagneticPickup collectible;
        public int weight;
    }
    public SpawnableCollectible[] spawnables;
    public virtual void Hit(Vector3 position, int damage, Hit_Strength strength, Damage_Type type)
	{
		// The comparison uses the enum's integer values, so the order in which Hit_Strength is
		// declared decides which strengths are strong enough.
		if ((int)strength >= (int)strengthToMove)
		{
			Level_Controller.ShakeCam(shake, transform.position);	

			//Get the movement
			if(RigidBody.isKinematic)
			{
				RigidBody.isKinematic = false;
			}
			
			RigidBody.WakeUp();
            // The force grows linearly with damage: damage 5 with a modifier of 10 gives 50. The
            // radius is twice the distance from the hit to the object's centre, so the object is
            // always inside the blast, and the final 1 adds an upward lift.
            RigidBody.AddExplosionForce(damage*strengthModifier,position,(position-transform.position).magnitude*2,1);

            // Moves the object up one level in the hierarchy, out of its immediate parent.
            if (transform.parent && transform.parent.parent)
            {
                transform.parent = transform.parent.parent;
            }
            
			if(dissapears)
			{
				// Unparenting lets the fading object move on its own, separate from its former
				// parent.
				transform.parent = null;
				
				dissapear = true;
				Color color = GetComponent<Renderer>().material.color;
				// Assigns a copy of the material before swapping the shader and reapplying the old
				// colour, so the fade only alters this renderer.
				GetComponent<Renderer>().material = new Material(GetComponent<Renderer>().material);
				GetComponent<Renderer>().material.shader = dissapearShader;
				GetComponent<Renderer>().material.color = color;

                gameObject.layer = LayerMask.NameToLayer("DettachedMovable_Elements");
			}

            // The children are copied into a list first because a child's Hit reparents it, which
            // would change this transform's child list while it is being enumerated.
            List<Transform> objectsToDettach = new List<Transform>();
            //Hit other movables
            foreach(Transform t in transform)
            {
                objectsToDettach.Add(t);
            }
            foreach(Transform t in objectsToDettach)
            {
                if(t.GetComponent<Movable_Element>()) {
                    //Enables collider if it has been disabled
                    t.gameObject.GetComponent<Collider>().enabled = true;
                
                    t.GetComponent<Movable_Element>().Hit(position, damage, strength, type);
                }
            }

            if (dettachIfBroken)
            {
                dettachIfBroken.GetComponent<Collider>().enabled = true;
                dettachIfBroken.Hit(position, damage, strength, type);
            }

            if(destrutible)
			{
				destroy = true;

                // This is a weighted pick. With weights 1 and 3 the total is 4, and a roll of 2
                // falls in the second entry's range [1, 4), so that entry spawns. An entry with
                // weight 0 has an empty range and never matches.
                int totalWeight = 0;
                foreach(SpawnableCollectible s in spawnables)
                {
                    totalWeight += s.weight;
                }
                int currentWeight = 0;
                int random = (int)(Random.value * totalWeight);
                for (int i = 0; i < spawnables.Length; i++)
                {
                    currentWeight += spawnables[i].weight;
                    if (currentWeight > random && currentWeight - spawnables[i].weight <= random)
                    {
                        if (spawnables[i].collectible)
                        {
                            Instantiate(spawnables[i].collectible, transform.position, transform.rotation);
                        }
                    }
                }
			}
		}
	
		//Particles
		if(particles)
		{
			GameObject particleGameObject = Instantiate(particles);
			particleGameObject.SetActive(true);
			//Set particles position
			if(!fixedParticles) {
				// Unless fixedParticles is set, the particles sit halfway between the object's
				// centre and the hit point, with no rotation copied.
				particleGameObject.transform.position = transform.position + ((position-transform.position)/2);
			} else {
				particleGameObject.transform.position = transform.position;
				particleGameObject.transform.rotation = transform.rotation;
			}
			
			ParticleSystem particleGameObject1 = particleGameObject.GetComponent<ParticleSystem>();
			
			particleGameObject1.Simulate(0.0005f,true);
			particleGameObject1.Play();
		}	
	}
	
	void FixedUpdate()
	{
		//Destroy
		if(destroy)
		{
			GameObject.Destroy(gameObject);
		}
		
		if(dissapear)
		{
			dissapearTimer+=Time.deltaTime;
			// Opacity follows sin(π/2 · (1 - t/T)). With dissapearTime 2 it is about 0.71 at 1 s
			// and 0 at 2 s. Max keeps the argument from going negative once the timer passes the
			// limit.
			float opacity = Mathf.Sin(Mathf.PI/2 * Mathf.Max(0, 1-(dissapearTimer / dissapearTime)));
			
			GetComponent<Renderer>().material.color = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, opacity);
			
			if(dissapearTimer > dissapearTime)
			{
				GameObject.Destroy(gameObject);
			}
		}
	}
}
